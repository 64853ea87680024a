#!/usr/bin/env bash
# Builds, starts a fresh database and the site on ports of its own (a copy of the web root under .run/test),
# runs the tests against it, stops everything it started, and prints "N passed, N failed".
set -uo pipefail
ROOT=$(cd "$(dirname "$0")/.." && pwd)
RUN=$ROOT/.run/test WEB=$ROOT/.run/test/web
WEB_PORT=8090 DB_PORT=3317 SMTP_PORT=2535 FCGI_PORT=9010
source "$ROOT/scripts/site.sh"
site_stop; rm -rf "$RUN"; mkdir -p "$RUN"
site_build || exit 1
site_copy
trap site_stop EXIT
site_start || exit 1
export SITE_URL=http://127.0.0.1:$WEB_PORT/ SITE_MAIL=$RUN/mail SITE_RUN=$RUN
dotnet test "$ROOT/tests/Site.Tests.csproj" -nologo 2>&1 | tee "$RUN/test.log"; rc=${PIPESTATUS[0]}
awk '/^(Passed|Failed)! +- +Failed:/ {gsub(",",""); f+=$4; p+=$6} END {printf "%d passed, %d failed\n", p, f}' "$RUN/test.log"
exit $rc
