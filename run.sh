#!/usr/bin/env bash
# Starts the site on 127.0.0.1: the SQL Server stand-in, fastcgi-mono-server4 for the site
# folder and nginx in front of it. Ctrl-C or exit stops what it started.
set -u
here=$(cd "$(dirname "$0")" && pwd)
HTTP_PORT=${HTTP_PORT:-8080}
FASTCGI_PORT=${FASTCGI_PORT:-9000}
SITE_DIR=$(cd "${SITE_DIR:-$here/web}" && pwd)
SQLSERVER_PORT=${SQLSERVER_PORT:-1433}
SQLSERVER_DATA=${SQLSERVER_DATA:-$here/.data/quametro.db}
tmp=$(mktemp -d)
pids=()
stop() {
    trap - EXIT INT TERM
    for pid in "${pids[@]}"; do kill "$pid" 2>/dev/null; done
    wait 2>/dev/null
    rm -rf "$tmp"
    exit 0
}
trap stop EXIT INT TERM

mkdir -p "$(dirname "$SQLSERVER_DATA")"
mono "$here/stubs/sqlserver/bin/sqlserver.exe" --port "$SQLSERVER_PORT" --data "$SQLSERVER_DATA" &
pids+=($!)
MONO_MANAGED_WATCHER=disabled MONO_IOMAP=all fastcgi-mono-server4 /applications=/:"$SITE_DIR" /socket=tcp:127.0.0.1:"$FASTCGI_PORT" &
pids+=($!)

user=""
[ "$(id -u)" = 0 ] && user="user root;"
cat > "$tmp/nginx.conf" <<CONF
$user
worker_processes 1;
pid $tmp/nginx.pid;
error_log $tmp/error.log;
events { worker_connections 64; }
http {
    include /etc/nginx/mime.types;
    access_log off;
    charset utf-8;
    charset_types text/plain;
    client_max_body_size 20m;
    client_body_temp_path $tmp/body;
    fastcgi_temp_path $tmp/fastcgi;
    proxy_temp_path $tmp/proxy;
    uwsgi_temp_path $tmp/uwsgi;
    scgi_temp_path $tmp/scgi;
    server {
        listen 127.0.0.1:$HTTP_PORT;
        root $SITE_DIR;
        location ~* \.(gif|jpg|jpeg|png|js|css|rar|zip|ico)\$ { }
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
        }
    }
}
CONF
nginx -c "$tmp/nginx.conf" -g 'daemon off;' &
pids+=($!)
echo "http://127.0.0.1:$HTTP_PORT/"
wait
