#!/usr/bin/env bash
# The web site ec_debug: ./site.sh start | stop | test
#   start  builds, starts the SQL Server stand-in (stubs/sqlserver.py, database .run/ec_debug.db loaded from
#          App_Data/ec_role.sql), fastcgi-mono-server4 and nginx (nginx.conf), and prints the page's URL
#   stop   ends what start started (the ids in .run/*.pid)
#   test   start, every test (dotnet test), stop
set -eu
cd "$(dirname "$0")"
RUN=$PWD/.run
WEB=$PWD/ec_debug
URL=http://127.0.0.1:8080/Test/Test01.aspx

stop()
{
    for _pidfile in "$RUN"/*.pid; do
        [ -f "$_pidfile" ] || continue
        kill "$(cat "$_pidfile")" 2>/dev/null || true
        rm -f "$_pidfile"
    done
}

start()
{
    stop
    mkdir -p "$RUN"
    dotnet build ec_debug.slnx -nologo -v q
    rm -f "$RUN/ec_debug.db"
    python3 stubs/sqlserver.py 14330 "$RUN/ec_debug.db" --init "$WEB/App_Data/ec_role.sql" > "$RUN/sqlserver.log" 2>&1 &
    echo $! > "$RUN/sqlserver.pid"
    fastcgi-mono-server4 /applications=/:"$WEB" /socket=tcp:127.0.0.1:9000 > "$RUN/fastcgi.log" 2>&1 &
    echo $! > "$RUN/fastcgi.pid"
    nginx -p "$PWD/" -c nginx.conf -e .run/nginx.error.log
    for _try in $(seq 1 120); do
        if curl -sf -o /dev/null "$URL"; then
            echo "ec_debug: $URL"
            return 0
        fi
        sleep 1
    done
    echo "ec_debug did not answer at $URL (see .run/*.log)" >&2
    return 1
}

case "${1:-}" in
    start) start ;;
    stop) stop ;;
    test)
        trap stop EXIT
        start
        dotnet test ec_debug.slnx --no-build -nologo
        ;;
    *) echo "usage: ./site.sh start | stop | test" >&2; exit 2 ;;
esac
