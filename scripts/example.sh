#!/usr/bin/env bash
# The README's example: builds the parts, starts MariaDB with the security and example schemas and
# the SQL Server stand-in (scripts/services.sh), then Mono's FastCGI server and nginx, all on
# 127.0.0.1, and prints the page's address.
#   scripts/example.sh start | stop
set -euo pipefail
cd "$(dirname "$0")/.."
DATA=${TORLEVIO_DATA:-/tmp/torlevio}
WEB_PORT=${TORLEVIO_WEB_PORT:-8080}
FCGI_PORT=${TORLEVIO_FCGI_PORT:-9000}

stop() {
    [ -f "$DATA/nginx.conf" ] && nginx -c "$DATA/nginx.conf" -s stop 2>/dev/null || true
    if [ -f "$DATA/fastcgi.pid" ]; then
        kill "$(cat "$DATA/fastcgi.pid")" 2>/dev/null || true
        rm -f "$DATA/fastcgi.pid"
    fi
    bash scripts/services.sh stop
}

start() {
    stop
    local missing=""
    for tool in mono:mono-complete mariadbd:mariadb-server fastcgi-mono-server4:mono-fastcgi-server4 nginx:nginx; do
        command -v "${tool%%:*}" >/dev/null || missing="$missing ${tool##*:}"
    done
    if [ -n "$missing" ]; then
        apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $missing >/dev/null
    fi
    dotnet build TorleVio.slnx -v q -nologo >/dev/null
    mkdir -p example/bin
    cp 001_TorleVioComponentDataAccess/bin/Debug/net48/*.dll 003_TorleVioComponentSecurity/bin/Debug/net48/*.dll \
        004_TorleVioWebUIControls/bin/Debug/net48/*.dll example/bin/
    bash scripts/services.sh start 003_TorleVioComponentSecurity/sql/Seguridad.sql example/Ejemplo.sql
    MONO_IOMAP=all fastcgi-mono-server4 /applications=/:"$PWD/example" /socket=tcp:127.0.0.1:"$FCGI_PORT" \
        > "$DATA/fastcgi.log" 2>&1 &
    echo $! > "$DATA/fastcgi.pid"
    mkdir -p "$DATA/nginx"
    cat > "$DATA/nginx.conf" <<CONF
pid $DATA/nginx.pid;
error_log $DATA/nginx-error.log;
events {}
http {
    access_log off;
    client_body_temp_path $DATA/nginx/body;
    fastcgi_temp_path $DATA/nginx/fastcgi;
    proxy_temp_path $DATA/nginx/proxy;
    uwsgi_temp_path $DATA/nginx/uwsgi;
    scgi_temp_path $DATA/nginx/scgi;
    server {
        listen 127.0.0.1:$WEB_PORT;
        root $PWD/example;
        index Default.aspx;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_index Default.aspx;
            fastcgi_pass 127.0.0.1:$FCGI_PORT;
        }
    }
}
CONF
    nginx -c "$DATA/nginx.conf"
    echo "http://127.0.0.1:$WEB_PORT/Default.aspx"
}

case "${1:-}" in
    start) start ;;
    stop) stop ;;
    *) echo "usage: $0 start | stop" >&2; exit 2 ;;
esac
