#!/usr/bin/env bash
# bash site.sh start : builds the site and serves it on http://127.0.0.1:8080/ with its stand-ins, until Ctrl-C
# bash site.sh test  : builds, starts everything on a fresh database, runs all tests, stops what it started
# AD=1 bash site.sh start : the same site in directory (AD) mode, with the directory stand-in (stubs/ldap)
set -e
cd "$(dirname "$0")"
TOP=$PWD
WEB=$TOP/src/Vote
RUN=$TOP/run
PORT=${PORT:-8080}

build() {
    dotnet build -nologo -v q Vote.csproj
    dotnet build -nologo -v q stubs/sqlserver -o "$RUN/sqlserver"
}

start() {
    mkdir -p "$RUN/tmp" /tmp/vote-mail
    rm -f "$WEB/ad.config"
    if [ "$AD" = 1 ]; then
        printf '<appSettings>\n  <add key="isusead" value="1" />\n</appSettings>\n' > "$WEB/ad.config"
        rm -rf "$RUN/ldap" && mkdir -p "$RUN/ldap"
        sed "s#@RUN@#$RUN#g; s#@STUBS@#$TOP/stubs/ldap#g" stubs/ldap/slapd.conf > "$RUN/slapd.conf"
        slapadd -f "$RUN/slapd.conf" -l stubs/ldap/users.ldif
        slapd -f "$RUN/slapd.conf" -h ldap://127.0.0.1:3890/
    fi
    dotnet "$RUN/sqlserver/SqlServerStub.dll" 14330 "$RUN/vote.db" "$WEB/app_data/schema.sql" > "$RUN/sqlserver.log" 2>&1 &
    echo $! > "$RUN/sqlserver.pid"
    # a Unix socket leaves no port in TIME-WAIT behind, so the site starts again right after a stop
    rm -f "$RUN/fastcgi.sock"
    (cd "$WEB" && exec fastcgi-mono-server4 --applications=/:"$WEB" --socket=unix:"$RUN/fastcgi.sock") > "$RUN/fastcgi.log" 2>&1 &
    echo $! > "$RUN/fastcgi.pid"
    sed "s#@WEB@#$WEB#g; s#@RUN@#$RUN#g; s#@PORT@#$PORT#g" nginx.conf > "$RUN/nginx.conf"
    nginx -c "$RUN/nginx.conf" -p "$RUN"
    for i in $(seq 1 60); do
        # nginx's workers (nobody) connect once the socket is writable for all; -f: an error page such as 502 is no start;
        # -u: in directory mode every visitor signs in
        chmod 666 "$RUN/fastcgi.sock" 2>/dev/null && curl -sf -u start: -o /dev/null "http://127.0.0.1:$PORT/admin/about.aspx" && return 0
        sleep 1
    done
    echo "site did not start"; return 1
}

stop() {
    rm -f "$WEB/ad.config"
    nginx -c "$RUN/nginx.conf" -p "$RUN" -s stop 2>/dev/null || true
    for p in fastcgi sqlserver slapd; do
        [ -f "$RUN/$p.pid" ] && kill "$(cat "$RUN/$p.pid")" 2>/dev/null || true
        rm -f "$RUN/$p.pid"
    done
}

case "$1" in
    start)
        build
        start
        echo "serving http://127.0.0.1:$PORT/ (Ctrl-C stops)"
        trap stop EXIT
        wait
        ;;
    test)
        build
        dotnet build -nologo -v q tests -o "$RUN/tests"
        trap stop EXIT
        xunit="mono ${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe $RUN/tests/Vote.Tests.dll -noshadow"
        stop; rm -f "$RUN/vote.db"; AD=0 start
        $xunit -noclass Vote.Tests.DirectoryTests
        stop; rm -f "$RUN/vote.db"; AD=1 start
        $xunit -class Vote.Tests.DirectoryTests
        ;;
    *)
        echo "usage: bash site.sh start|test"; exit 2
        ;;
esac
