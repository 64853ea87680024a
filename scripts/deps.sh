#!/usr/bin/env bash
# Installs what the site needs and is missing (Debian packages); every other script calls this first.
set -euo pipefail
need=()
for pair in mono:mono-complete fastcgi-mono-server4:mono-fastcgi-server4 nginx:nginx-light mariadbd:mariadb-server \
            ffmpeg:ffmpeg pdftotext:poppler-utils catdoc:catdoc docx2txt:docx2txt wrestool:icoutils /usr/bin/convert:imagemagick; do
  command -v "${pair%%:*}" >/dev/null 2>&1 || need+=("${pair#*:}")
done
/usr/bin/python3 -c 'import aiosmtpd' >/dev/null 2>&1 || need+=(python3-aiosmtpd)
[ -e /usr/share/fonts/truetype/dejavu/DejaVuSans.ttf ] || need+=(fonts-dejavu-core)
if [ ${#need[@]} -gt 0 ]; then
  echo "installing: ${need[*]}"
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${need[@]}" >/dev/null
fi
command -v dotnet >/dev/null || { echo "the .NET SDK (dotnet) is missing" >&2; exit 1; }
