#!/usr/bin/env bash
# Builds and starts the site on 127.0.0.1 (http://127.0.0.1:8080/ unless WEB_PORT says otherwise) with its private
# MariaDB (data under .run/), the SMTP stand-in and fastcgi-mono-server4 behind nginx. Ctrl-C stops what it started.
set -euo pipefail
ROOT=$(cd "$(dirname "$0")/.." && pwd)
RUN=$ROOT/.run/site WEB=$ROOT/web
WEB_PORT=${WEB_PORT:-8080} DB_PORT=3307 SMTP_PORT=2525 FCGI_PORT=${FCGI_PORT:-9000}
source "$ROOT/scripts/site.sh"
site_build
trap 'site_stop; exit 0' INT TERM
site_start || { site_stop; exit 1; }
echo "The site is at http://127.0.0.1:$WEB_PORT/ (administrator: admin / admin888). Ctrl-C stops it."
while true; do sleep 3600 & wait $!; done
