#!/usr/bin/env bash
# Runs the three library examples (examples/briledor, examples/SyroRa, examples/eltenor) against
# the SQL Server stand-in and the FTP server (serving web/), started here the way start.sh starts
# them, on a fresh database in RUN_DIR (default: a new folder under /tmp). Build first: dotnet build vtpdm.slnx
# The ports are those of start.sh (14330, 2121): stop a running start.sh first.
set -e
cd "$(dirname "$0")/.."
RUN=${RUN_DIR:-$(mktemp -d /tmp/vtpdm-examples.XXXXXX)}
mkdir -p "$RUN/logs" web/ftpFiles
export MONO_IOMAP=all
pids=()
trap 'kill "${pids[@]}" 2>/dev/null; wait 2>/dev/null' EXIT
dotnet stubs/SqlServer/bin/SqlServerStandIn.dll --port 14330 --db "$RUN/vtpdm.db" --schema db/vtpdm.sql --name vtonepdm >"$RUN/logs/sql.log" 2>&1 &
pids+=($!)
/usr/bin/python3 -m pyftpdlib -i 127.0.0.1 -p 2121 -u vtftp -P vtftp -d web -w >"$RUN/logs/ftp.log" 2>&1 &
pids+=($!)
for port in 14330 2121; do
  for i in $(seq 120); do (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 0.5; done
done
echo "== briledor: document numbering, approval queue, encrypted FTP upload and download"
mono examples/briledor/bin/briledor-example.exe "$RUN/download"
echo "== SyroRa: XML config and query helpers"
mono examples/SyroRa/bin/SyroRa-example.exe web/vtConfig.xml
echo "== eltenor: UserControl1 in a window under Xvfb, downloading a stored document"
xvfb-run -a -n $((100 + RANDOM % 800)) mono examples/eltenor/bin/eltenor-example.exe "$RUN/download"
echo "FTP folder web/ftpFiles holds (encrypted):"; (cd web/ftpFiles && find . -type f | sort)
