#!/usr/bin/env bash
# Starts ERPOMS on http://127.0.0.1:8080 over a database freshly loaded from db/ (Mono's
# fastcgi-mono-server4 behind nginx). `./run.sh stop` stops it.
set -euo pipefail
cd "$(dirname "$0")"
top=$PWD
run=$top/run
port=${ERPOMS_PORT:-8080}

stop() {
    for name in nginx fastcgi; do
        if [ -f "$run/$name.pid" ]; then
            kill "$(cat "$run/$name.pid")" 2>/dev/null || true
            rm -f "$run/$name.pid"
        fi
    done
}
if [ "${1:-}" = stop ]; then
    stop
    exit 0
fi

need=""
command -v mono >/dev/null || need="$need mono-complete"
command -v fastcgi-mono-server4 >/dev/null || need="$need mono-fastcgi-server4"
command -v nginx >/dev/null || need="$need nginx-light"
command -v curl >/dev/null || need="$need curl"
if [ -n "$need" ]; then
    apt-get update -q
    DEBIAN_FRONTEND=noninteractive apt-get install -y -q $need
fi

dotnet build ERPOMS.slnx -nologo -v q
stop
mkdir -p "$run" src/App_Data/alibaba
rm -f src/App_Data/erpoms.db
mono stubs/SqlServer/bin/SqlServerStandIn.exe src/App_Data/erpoms.db db/ERPOMS.sql db/seed.sql

cat > "$run/nginx.conf" <<EOF
user root;
worker_processes 1;
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events { worker_connections 64; }
http {
    include /etc/nginx/mime.types;
    access_log off;
    client_body_temp_path $run/body;
    fastcgi_temp_path $run/fastcgi;
    proxy_temp_path $run/proxy;
    uwsgi_temp_path $run/uwsgi;
    scgi_temp_path $run/scgi;
    server {
        listen 127.0.0.1:$port;
        root $top/src;
        index index.html;
        location ~ \.(aspx|asmx)(/|\$) {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:9123;
        }
    }
}
EOF
MONO_IOMAP=all setsid fastcgi-mono-server4 /applications=/:"$top/src" /socket=tcp:127.0.0.1:9123 > "$run/fastcgi.log" 2>&1 &
echo $! > "$run/fastcgi.pid"
nginx -c "$run/nginx.conf"
for i in $(seq 1 60); do
    if curl -sf -o /dev/null -X POST -H 'Content-Type: application/json' -d '{}' "http://127.0.0.1:$port/SysManageServiceNew.asmx/HelloWorld"; then
        echo "ERPOMS is running on http://127.0.0.1:$port/ (stop: ./run.sh stop)"
        exit 0
    fi
    sleep 1
done
echo "the site did not answer; see $run/fastcgi.log" >&2
exit 1
