#!/bin/sh
# Serves the web root (src/ unless WEB_ROOT is set) with fastcgi-mono-server4 behind nginx on 127.0.0.1:$PORT.
set -e
ROOT=$(realpath "${WEB_ROOT:-$(dirname "$0")/src}")/
PORT=${PORT:-8080}
FCGI_PORT=${FCGI_PORT:-9000}
[ -f "$ROOT/App_Data/site.db" ] || sqlite3 "$ROOT/App_Data/site.db" < "$ROOT/App_Data/site.sql"
mkdir -p "$ROOT/obj/nginx"
cat > "$ROOT/obj/nginx/nginx.conf" <<CONF
daemon off;
pid $ROOT/obj/nginx/nginx.pid;
events {}
http {
    access_log off;
    client_max_body_size 10m;
    client_body_temp_path $ROOT/obj/nginx;
    server {
        listen 127.0.0.1:$PORT;
        root $ROOT;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:$FCGI_PORT;
        }
    }
}
CONF
nginx -e "$ROOT/obj/nginx/error.log" -c "$ROOT/obj/nginx/nginx.conf" &
fastcgi-mono-server4 /applications=/:"$ROOT" /socket=tcp:127.0.0.1:$FCGI_PORT &
wait
