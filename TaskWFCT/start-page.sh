#!/usr/bin/env bash
# Serves the task page: lays out a web root (the page under each farm site's _layouts/,
# web.config, bin/ with the built assemblies), then runs fastcgi-mono-server4 behind nginx on
# 127.0.0.1:PORT (default 8080) with SHAREPOINT_FARM set, until Ctrl-C.
# Usage: SHAREPOINT_FARM=<farm.xml> [PORT=8080] bash start-page.sh
set -eu
here=$(cd "$(dirname "$0")" && pwd)
export SHAREPOINT_FARM=$(realpath "${SHAREPOINT_FARM:-farm.xml}")
port=${PORT:-8080}
root=$(mktemp -d)
chmod 755 "$root"
mkdir -p "$root/bin" "$root/tmp"
cp "$here/web.config" "$root/"
cp "$here"/../bin/*.dll "$root/bin/"
for path in / $(grep -o '<Site Url="[^"]*"' "$SHAREPOINT_FARM" | sed -E 's#.*"https?://[^/"]*##; s#"$##'); do
  mkdir -p "$root/$path/_layouts"
  cp "$here/TaskWFCT.aspx" "$root/$path/_layouts/"
done
cat > "$root/nginx.conf" <<CONF
daemon off;
pid $root/nginx.pid;
events {}
http {
  access_log off;
  client_body_temp_path $root/tmp;
  fastcgi_temp_path $root/tmp;
  server {
    listen 127.0.0.1:$port;
    server_name localhost;
    root $root;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
      fastcgi_pass 127.0.0.1:$((port + 1));
    }
  }
}
CONF
fastcgi-mono-server4 /applications=/:"$root" /socket=tcp:127.0.0.1:$((port + 1)) > "$root/fastcgi.log" 2>&1 &
fcgi=$!
nginx -p "$root" -e "$root/error.log" -c "$root/nginx.conf" &
web=$!
trap 'kill $fcgi $web 2>/dev/null; rm -rf "$root"; exit 0' INT TERM
echo "Serving http://localhost:$port/<site path>/_layouts/TaskWFCT.aspx?List=<task list id>&ID=<task id> (Ctrl-C stops)"
wait
