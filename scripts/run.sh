#!/usr/bin/env bash
# The project's commands: install, build, start, stop, test (see README.md).
set -euo pipefail
ROOT="$(cd "$(dirname "$0")/.." && pwd)"
RUN="$ROOT/run"
SITE_URL="http://127.0.0.1:8080"
BANKS_PORT=8090

install() {
    local need=""
    for c in mono fastcgi-mono-server4 nginx mariadbd; do
        command -v "$c" >/dev/null 2>&1 || [ -x "/usr/sbin/$c" ] || need=yes
    done
    [ -f /usr/lib/mono/4.5/System.Web.Extensions.dll ] && [ -f /usr/lib/mono/4.5/Microsoft.CSharp.dll ] || need=yes
    if [ -n "$need" ]; then
        apt-get update -qq
        DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-devel mono-fastcgi-server4 nginx-light \
            mariadb-server libmono-system-web-extensions4.0-cil libmono-microsoft-csharp4.0-cil >/dev/null
    fi
}

build() {
    dotnet build "$ROOT/build/Site.csproj" -nologo -v q -clp:ErrorsOnly
    dotnet build "$ROOT/stubs/Banks/Banks.csproj" -nologo -v q -clp:ErrorsOnly
}

database() {
    if ! mysqladmin ping >/dev/null 2>&1; then
        service mariadb start >/dev/null
        touch "$RUN/mariadb.started"
    fi
    mysql < "$ROOT/db/schema.sql"
    mysql < "$ROOT/stubs/seed.sql"
}

wait_for() {
    for _ in $(seq 1 120); do
        curl -s -o /dev/null "$1" && return 0
        sleep 1
    done
    echo "no answer from $1" >&2
    return 1
}

start() {
    mkdir -p "$RUN/nginx-tmp"
    stop
    install
    build
    database
    cp "$ROOT/stubs/Banks/accounts.txt" "$RUN/bank-accounts.txt"
    nohup dotnet "$ROOT/stubs/Banks/bin/Debug/net10.0/Banks.dll" "$BANKS_PORT" "$RUN/bank-accounts.txt" \
        >"$RUN/banks.log" 2>&1 &
    echo $! > "$RUN/banks.pid"
    nohup fastcgi-mono-server4 "/applications=/:$ROOT/src" /socket=tcp:127.0.0.1:9000 \
        >"$RUN/fastcgi.log" 2>&1 &
    echo $! > "$RUN/fastcgi.pid"
    nginx -p "$ROOT/" -c conf/nginx.conf
    wait_for "$SITE_URL/Unauthorised.htm"
    wait_for "http://127.0.0.1:$BANKS_PORT/"
    echo "Open: $SITE_URL/SendDataPG.aspx?UserID=U1001&GroupId=G1&Product=NETNET&SessionID=S1001-7F3A&ManagerId=M1"
}

stop() {
    [ -f "$RUN/nginx.pid" ] && nginx -p "$ROOT/" -c conf/nginx.conf -s stop 2>/dev/null || true
    for p in fastcgi banks; do
        if [ -f "$RUN/$p.pid" ]; then
            kill "$(cat "$RUN/$p.pid")" 2>/dev/null || true
            rm -f "$RUN/$p.pid"
        fi
    done
    if [ -f "$RUN/mariadb.started" ]; then
        service mariadb stop >/dev/null || true
        rm -f "$RUN/mariadb.started"
    fi
}

run_tests() {
    trap stop EXIT
    start
    dotnet test "$ROOT/tests/Tests.csproj" -nologo
}

case "${1:-start}" in
    install|build|start|stop) "$1" ;;
    test) run_tests ;;
    *) echo "usage: $0 install|build|start|stop|test" >&2; exit 2 ;;
esac
