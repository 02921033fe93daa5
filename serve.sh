#!/usr/bin/env bash
# Serves one of the web apps on 127.0.0.1 the way IIS would: nginx in front of fastcgi-mono-server4.
# Usage: ./serve.sh check   (Check Password Status, on port 8004)
#        ./serve.sh change  (Change Password, on port 8003)
#        ./serve.sh stop
# Starts (or starts anew) the directory stand-in, builds the app into its site's bin/, registers its
# event log source as the installer would, then serves it. Mono's event log is kept under $run/eventlog.
set -eu
top=$(cd "$(dirname "$0")" && pwd)
run=${SERVE_DIR:-/tmp/mitanix-serve}
if [ "${1:-}" = stop ]; then
  for p in "$run"/*.pid; do [ -f "$p" ] && kill "$(cat "$p")" 2>/dev/null; rm -f "$p"; done
  exit 0
fi
case "${1:?check or change}" in
  check) site="$top/MitaNix.IISCheckPasswordStatus"; port=8004 ;;
  change) site="$top/MitaNix.IISChangePassword"; port=8003 ;;
  *) echo "usage: $0 check|change|stop" >&2; exit 2 ;;
esac
fcgi=$((port + 1000)); name=$(basename "$site")
export MONO_IOMAP=all MONO_EVENTLOG_TYPE="local:$run/eventlog"
mkdir -p "$run/eventlog" "$run/$name"
[ -f "$run/$name-fcgi.pid" ] && kill "$(cat "$run/$name-fcgi.pid")" 2>/dev/null || true
[ -f "$run/$name-nginx.pid" ] && kill "$(cat "$run/$name-nginx.pid")" 2>/dev/null || true
"$top/stubs/directory/start.sh"
dotnet build "$site" -nologo -v q
dotnet build "$top/examples/Installer" -nologo -v q
mono "$top/examples/Installer/bin/Debug/net48/Installer.exe" "$1"
cat > "$run/$name/nginx.conf" <<CONF
worker_processes 1;
pid $run/$name-nginx.pid;
error_log $run/$name/nginx-error.log;
events { worker_connections 64; }
http {
  access_log off;
  client_body_temp_path $run/$name;
  fastcgi_temp_path $run/$name;
  server {
    listen 127.0.0.1:$port;
    root $site;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
      fastcgi_pass 127.0.0.1:$fcgi;
    }
  }
}
CONF
cd "$site"
nohup fastcgi-mono-server4 \
  /applications=/:"$site" /socket=tcp:127.0.0.1:$fcgi > "$run/$name/fastcgi.log" 2>&1 &
echo $! > "$run/$name-fcgi.pid"
nginx -c "$run/$name/nginx.conf"
echo "serving $name on http://127.0.0.1:$port/"
