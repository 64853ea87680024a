#!/usr/bin/env bash
# Shared by start.sh and test.sh: builds the site and starts, on 127.0.0.1, a private MariaDB, the SMTP
# stand-in (python3-aiosmtpd), fastcgi-mono-server4 and nginx for one web root. Every PID started is kept
# in $RUN/pids; site_stop ends exactly those.
# Use: RUN=<run dir> WEB=<web root> WEB_PORT= DB_PORT= SMTP_PORT= FCGI_PORT= ; source site.sh; [site_copy;] site_start
ROOT=$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)

site_build() {
  bash "$ROOT/scripts/deps.sh"
  mkdir -p "$ROOT/.run"
  flock "$ROOT/.run/build.lock" dotnet build "$ROOT/Site.csproj" -nologo -v q
}

started() { echo "$1" >> "$RUN/pids"; }

site_db() {
  local sock=$RUN/mariadb.sock fresh=0
  if [ ! -d "$RUN/db/mysql" ]; then
    fresh=1
    mariadb-install-db --no-defaults --datadir="$RUN/db" --user=root --auth-root-authentication-method=normal --skip-test-db >"$RUN/mariadb-install.log" 2>&1
  fi
  mariadbd --no-defaults --datadir="$RUN/db" --socket="$sock" --pid-file="$RUN/mariadb.pid" --port="$DB_PORT" \
    --bind-address=127.0.0.1 --user=root --character-set-server=utf8mb4 --collation-server=utf8mb4_unicode_ci \
    --skip-log-bin --log-error="$RUN/mariadb.err" >/dev/null 2>&1 &
  started $!
  for _ in $(seq 1 300); do mariadb-admin --no-defaults --socket="$sock" -uroot ping >/dev/null 2>&1 && break; sleep 0.1; done
  if [ $fresh = 1 ]; then
    mariadb --no-defaults --socket="$sock" -uroot -e "CREATE DATABASE easyfr CHARACTER SET utf8mb4 COLLATE utf8mb4_unicode_ci;
      CREATE USER 'easyfr'@'127.0.0.1' IDENTIFIED BY 'easyfr'; GRANT ALL PRIVILEGES ON easyfr.* TO 'easyfr'@'127.0.0.1';
      GRANT SELECT ON mysql.proc TO 'easyfr'@'127.0.0.1';"
    for f in "$ROOT"/sql/*.sql; do
      mariadb --no-defaults --socket="$sock" -uroot easyfr < "$f" || { echo "loading $f failed" >&2; return 1; }
    done
  fi
}

site_web() {
  mkdir -p "$WEB/Data/Header" "$WEB/Data/Thumb" "$WEB/Data/Temp" "$WEB/data/logs" "$RUN/nginx/tmp" "$RUN/mail/tmp" "$RUN/mail/new" "$RUN/mail/cur"
  /usr/bin/python3 -m aiosmtpd -n -l "127.0.0.1:$SMTP_PORT" -c aiosmtpd.handlers.Mailbox "$RUN/mail" >"$RUN/smtp.log" 2>&1 &
  started $!
  MONO_IOMAP=all fastcgi-mono-server4 /applications=/:"$WEB" /socket=tcp:127.0.0.1:"$FCGI_PORT" >"$RUN/fastcgi.log" 2>&1 &
  started $!
  sed -e "s#\$RUN#$RUN#g; s#\$WEB_PORT#$WEB_PORT#g; s#\$WEB#$WEB#g; s#\$FCGI_PORT#$FCGI_PORT#g" "$ROOT/scripts/nginx.conf" > "$RUN/nginx/nginx.conf"
  nginx -c "$RUN/nginx/nginx.conf" >"$RUN/nginx/nginx.out" 2>&1 &
  started $!
  for _ in $(seq 1 600); do
    curl -sf -o /dev/null "http://127.0.0.1:$WEB_PORT/Default.aspx" && return 0; sleep 0.2
  done
  echo "the site did not answer on port $WEB_PORT" >&2; return 1
}

# A copy of the web root for an instance on other ports (tests, parallel work): run again to pick up edits.
site_copy() {
  mkdir -p "$WEB"
  rsync -a --exclude Data --exclude data --exclude Web.config "$ROOT/web/" "$WEB/"
  sed -e "s/Port=3307/Port=$DB_PORT/; s/127.0.0.1:2525/127.0.0.1:$SMTP_PORT/" "$ROOT/web/Web.config" > "$WEB/Web.config"
}

site_start() {
  mkdir -p "$RUN"; : > "$RUN/pids"
  site_db && site_web
}

site_stop() {
  [ -f "$RUN/pids" ] || return 0
  tac "$RUN/pids" | while read -r pid; do kill "$pid" 2>/dev/null || true; done
  tac "$RUN/pids" | while read -r pid; do for _ in $(seq 1 50); do kill -0 "$pid" 2>/dev/null || break; sleep 0.1; done; done
  rm -f "$RUN/pids"
}
