#!/usr/bin/env bash
# Builds the web part into the site's bin, creates the database web_site, then serves the site at
# http://127.0.0.1:8081/ (nginx) through fastcgi-mono-server4 on 127.0.0.1:9081.
# "start.sh stop" stops both servers.
set -euo pipefail
site="$(cd "$(dirname "$0")" && pwd)"
root="$site/../.."
run=/tmp/web-site
for pid in $run/nginx.pid $run/fastcgi.pid; do
  if [ -f $pid ]; then kill "$(cat $pid)" 2>/dev/null || true; rm -f $pid; fi
done
[ "${1:-}" = stop ] && exit 0
mkdir -p $run "$site/bin"
dotnet build "$root/Devart.Data.MySql.Web/Devart.Data.MySql.Web.csproj" -nologo -v q
cp "$root"/Devart.Data.MySql.Web/bin/Debug/net48/*.dll "$site/bin/"
mariadb -u backend -pbackend -e "DROP DATABASE IF EXISTS web_site; CREATE DATABASE web_site"
cat "$root/Devart.Data.MySql.Web/WebTables.sql" "$site/setup.sql" | mariadb -u backend -pbackend web_site
fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:9081 > $run/fastcgi.log 2>&1 &
echo $! > $run/fastcgi.pid
nginx -p "$site/" -c nginx.conf
for i in $(seq 60); do
  case "$(curl -s -o /dev/null -w '%{http_code}' http://127.0.0.1:8081/ || true)" in 000|502) ;; *) break ;; esac
  sleep 1
done
echo "serving http://127.0.0.1:8081/"
