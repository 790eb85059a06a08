#!/usr/bin/env bash
# Runs the library examples (examples/briledor, examples/SyroRa, examples/eltenor, examples/lotAdd)
# against the site, started here with start.sh on a fresh database in RUN_DIR (default: a new
# folder under /tmp). Build first: dotnet build vtpdm.slnx
# The ports are those of start.sh (8080, 9000, 14330, 2121, 2525): stop a running start.sh first.
set -e
cd "$(dirname "$0")/.."
RUN=${RUN_DIR:-$(mktemp -d /tmp/vtpdm-examples.XXXXXX)}
mkdir -p "$RUN"
RUN_DIR="$RUN" setsid bash -c 'echo $$ >"$RUN_DIR/start.pid"; exec ./start.sh' >"$RUN/start.log" 2>&1 &
trap 'kill -TERM -- -"$(cat "$RUN/start.pid")" 2>/dev/null; wait 2>/dev/null' EXIT
for i in $(seq 240); do curl -s -m 5 -o /dev/null http://127.0.0.1:8080/NoAuthority.aspx && break; sleep 0.5; done
echo "== briledor: document numbering, approval queue, encrypted FTP upload and download"
mono examples/briledor/bin/briledor-example.exe "$RUN/download"
echo "== SyroRa: XML config and query helpers"
mono examples/SyroRa/bin/SyroRa-example.exe web/vtConfig.xml
echo "== eltenor: UserControl1 in a window under Xvfb, downloading a stored document"
xvfb-run -a -n $((100 + RANDOM % 800)) mono examples/eltenor/bin/eltenor-example.exe "$RUN/download"
echo "FTP folder web/ftpFiles holds (encrypted):"; (cd web/ftpFiles && find . -type f | sort)
echo "== briledor's batch-add control (lotAdd.aspx, createpfile.aspx) in a window under Xvfb"
xvfb-run -a -n $((100 + RANDOM % 800)) mono examples/lotAdd/bin/lotAdd-example.exe
