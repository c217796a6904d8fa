#!/usr/bin/env bash
# FenbeNia: ./fenbenia.sh build | test | start
# start and test run the stand-ins (SQL Server, shop, FTP) on this machine and stop them after.
set -e
cd "$(dirname "$0")"
ROOT=$(pwd)

build() {
    xbuild /nologo /v:quiet FenbeNia.csproj
    gcc -shared -fPIC -o stubs/libwinmm.so stubs/winmm.c
}

# Prepares the working folder $1 (settings file, log folders) and starts the stand-ins over it.
services() {
    local dir=$1
    mkdir -p "$dir/_log" "$dir/_pic" "$dir/_error_log" "$dir/ftp/sklep/_pic" "$dir/ftp/sklep/_opisy"
    touch "$dir/_log/_log.log" "$dir/_log/_trace_log.log" "$dir/_error_log/_errorlog.log"
    [ -f "$dir/\\fenbenia.ini" ] || cp fenbenia.ini "$dir/\\fenbenia.ini"
    local ini="$dir/\\fenbenia.ini"
    local user pass
    user=$(sed -n 's/^user=//p' "$ini" | head -1)
    pass=$(sed -n 's/^pass=//p' "$ini" | head -1)
    /usr/bin/python3 stubs/sqlserver_stub.py --port 14330 --db "$dir/erp.db" --fresh stubs/erp.sql &
    PIDS="$!"
    /usr/bin/python3 stubs/shop_stub.py --port 18080 --record "$dir/shop.json" &
    PIDS="$PIDS $!"
    /usr/bin/python3 -m pyftpdlib -i 127.0.0.1 -p 2121 -w -d "$dir/ftp" -u "$user" -P "$pass" 2>"$dir/ftp.log" &
    PIDS="$PIDS $!"
    trap 'kill $PIDS 2>/dev/null || true' EXIT
    for port in 14330 18080 2121; do
        for _ in $(seq 50); do (echo >/dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 0.2; done
    done
}

display() {
    if [ -n "$DISPLAY" ]; then "$@"; else xvfb-run -a -s "-screen 0 1024x768x24" "$@"; fi
}

export LANG=pl_PL.UTF-8
export LD_LIBRARY_PATH="$ROOT/stubs${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"

case "$1" in
    build)
        build
        ;;
    start)
        [ -f bin/FenbeNia.exe ] || build
        services "$ROOT/run"
        cd run
        display mono "$ROOT/bin/FenbeNia.exe"
        ;;
    test)
        build
        xbuild /nologo /v:quiet tests/FenbeNia.Tests.csproj
        rm -rf tests/run
        services "$ROOT/tests/run"
        cd tests/run
        status=0
        FENBENIA_RUN="$ROOT/tests/run" display nunit-console -nologo "$ROOT/tests/bin/FenbeNia.Tests.dll" -xml="$ROOT/TestResult.xml" || status=$?
        /usr/bin/python3 - "$ROOT/TestResult.xml" <<'PY'
import sys, xml.etree.ElementTree as ET
r = ET.parse(sys.argv[1]).getroot()
failed = int(r.get('failures')) + int(r.get('errors'))
print('Tests: %d passed, %d failed' % (int(r.get('total')) - failed, failed))
PY
        exit $status
        ;;
    *)
        echo "usage: $0 build | test | start" >&2
        exit 2
        ;;
esac
