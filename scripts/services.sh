#!/usr/bin/env bash
# Starts MariaDB on 127.0.0.1 with a data folder of its own (a fresh one each start), creates the
# database and its user, loads the schema files given, and starts the SQL Server stand-in on
# 127.0.0.1:14330; stop ends both, as does a new start.
#   scripts/services.sh start [schema.sql ...]
#   scripts/services.sh stop
set -euo pipefail
cd "$(dirname "$0")/.."
DATA=${TORLEVIO_DATA:-/tmp/torlevio}
DB_PORT=${TORLEVIO_DB_PORT:-3307}
SQL_PORT=${TORLEVIO_SQL_PORT:-14330}

stop() {
    local name pid
    for name in sqlserver mariadb; do
        if [ -f "$DATA/$name.pid" ]; then
            pid=$(cat "$DATA/$name.pid")
            kill "$pid" 2>/dev/null || true
            while kill -0 "$pid" 2>/dev/null; do sleep 0.2; done
            rm -f "$DATA/$name.pid"
        fi
    done
}

start() {
    stop
    command -v mariadbd >/dev/null || { apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mariadb-server >/dev/null; }
    rm -rf "$DATA/db"
    mkdir -p "$DATA/db"
    mariadb-install-db --no-defaults --user=root --datadir="$DATA/db" >/dev/null
    mariadbd --no-defaults --user=root --datadir="$DATA/db" --bind-address=127.0.0.1 --port="$DB_PORT" \
        --socket="$DATA/mariadb.sock" --pid-file="$DATA/mariadb.pid" --skip-name-resolve \
        --log-error="$DATA/mariadb.log" &
    for _ in $(seq 1 100); do
        mariadb-admin --no-defaults --socket="$DATA/mariadb.sock" -uroot ping >/dev/null 2>&1 && break
        sleep 0.2
    done
    mariadb --no-defaults --socket="$DATA/mariadb.sock" -uroot <<SQL
CREATE DATABASE torlevio;
CREATE USER 'torlevio'@'127.0.0.1' IDENTIFIED BY 'torlevio';
GRANT ALL ON torlevio.* TO 'torlevio'@'127.0.0.1';
SQL
    local file
    for file in "$@"; do
        mariadb --no-defaults --socket="$DATA/mariadb.sock" -uroot torlevio < "$file"
    done
    # The SQL Server stand-in (stubs/SqlServer) hands each procedure call on to this MariaDB.
    dotnet build stubs/SqlServer -v q -nologo >/dev/null
    mono stubs/SqlServer/bin/Debug/net48/SqlServerStandIn.exe "$SQL_PORT" \
        "Server=127.0.0.1;Port=$DB_PORT;Database=torlevio;Uid=torlevio;Pwd=torlevio;" > "$DATA/sqlserver.log" 2>&1 &
    echo $! > "$DATA/sqlserver.pid"
    for _ in $(seq 1 100); do
        (echo > "/dev/tcp/127.0.0.1/$SQL_PORT") 2>/dev/null && break
        sleep 0.2
    done
}

case "${1:-}" in
    start) shift; start "$@" ;;
    stop) stop ;;
    *) echo "usage: $0 start [schema.sql ...] | stop" >&2; exit 2 ;;
esac
