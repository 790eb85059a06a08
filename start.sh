#!/usr/bin/env bash
# Starts the site in the foreground: the SQL Server stand-in, the FTP and SMTP sinks,
# fastcgi-mono-server4 and nginx serving web/ at http://127.0.0.1:8080/.
# Ctrl-C stops all that it started. Build first (see README.md).
# RUN_DIR (default ./run) holds the database, the mailbox, logs, nginx's files and the server's desktop
# folder (the folder picker showLocal.aspx lists it). The FTP server serves the site folder web/, as the
# code reaches FTP-stored files through ~/ftpFiles (the top category's FTP path) and ~/folderFiles.
set -e
cd "$(dirname "$0")"
ROOT=$(pwd)
RUN=${RUN_DIR:-$ROOT/run}
PORT=${PORT:-8080}
mkdir -p "$RUN/nginx" "$RUN/logs" "$RUN/desktop" web/ftpFiles web/folderFiles
export XDG_DESKTOP_DIR="$RUN/desktop"
export MONO_IOMAP=all
pids=()
stop() { kill "${pids[@]}" 2>/dev/null; wait 2>/dev/null; }
trap stop EXIT
trap 'exit 130' INT TERM

dotnet stubs/SqlServer/bin/SqlServerStandIn.dll --port 14330 --db "$RUN/vtpdm.db" --schema db/vtpdm.sql --name vtonepdm >"$RUN/logs/sql.log" 2>&1 &
pids+=($!)
/usr/bin/python3 -m pyftpdlib -i 127.0.0.1 -p 2121 -u vtftp -P vtftp -d "$ROOT/web" -w >"$RUN/logs/ftp.log" 2>&1 &
pids+=($!)
/usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:2525 -c aiosmtpd.handlers.Mailbox "$RUN/mailbox" >"$RUN/logs/smtp.log" 2>&1 &
pids+=($!)
fastcgi-mono-server4 --applications=/:"$ROOT/web" --socket=tcp:127.0.0.1:9000 >"$RUN/logs/fastcgi.log" 2>&1 &
pids+=($!)
cat >"$RUN/nginx/nginx.conf" <<CONF
daemon off;
pid $RUN/nginx/nginx.pid;
error_log $RUN/logs/nginx-error.log;
events { worker_connections 256; }
http {
  access_log off;
  client_body_temp_path $RUN/nginx/body;
  fastcgi_temp_path $RUN/nginx/fastcgi;
  proxy_temp_path $RUN/nginx/proxy;
  uwsgi_temp_path $RUN/nginx/uwsgi;
  scgi_temp_path $RUN/nginx/scgi;
  include /etc/nginx/mime.types;
  server {
    listen 127.0.0.1:$PORT;
    root $ROOT/web;
    client_max_body_size 100m;
    charset utf-8;
    # the code links some folders in lower case, as IIS ignores case in URLs
    rewrite ^/myapp/(.*)$ /myApp/\$1 last;
    rewrite ^/document/(.*)$ /Document/\$1 last;
    rewrite ^/systemmanagement/(.*)$ /SystemManagement/\$1 last;
    location / {
      fastcgi_pass 127.0.0.1:9000;
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
    }
  }
}
CONF
nginx -p "$RUN/nginx" -c "$RUN/nginx/nginx.conf" &
pids+=($!)
echo "Serving http://127.0.0.1:$PORT/relogin.aspx (Ctrl-C stops)"
wait -n "${pids[@]}"
