#!/usr/bin/env bash
# ./run.sh test          build everything, start the SQL Server replacement, run every test, stop it
# ./run.sh host ARGS...  build, start the SQL Server replacement, run the host (stubs/Host) with ARGS, stop it;
#                        when a replacement already listens on the port (./run.sh sql), the host uses that one
# ./run.sh sql           build and run the SQL Server replacement in the foreground, until Ctrl+C
# ./run.sh web           build, start the SQL Server replacement (unless one listens) and serve web/ at
#                        http://127.0.0.1:$WEB_PORT/ (8080; Mono's ASP.NET FastCGI server behind nginx) until Ctrl+C
# ./run.sh mail          build and run the mail server replacement (stubs/MailServer) in the foreground, until Ctrl+C:
#                        POP3 on $POP3_PORT (11110) and IMAP on $IMAP_PORT (11143) of 127.0.0.1, serving $MAIL_DIR/USER/*.eml
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_NOLOGO=1
SQL_PORT="${SQL_PORT:-14330}"

ensure_mono() {
  if ! command -v mono >/dev/null 2>&1; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete >/dev/null
  fi
}

build() {
  dotnet build ServiceDesk.sln -c Release -nologo -v q -clp:ErrorsOnly
}

SQL_PID=""
sql_listening() { (exec 3<>"/dev/tcp/127.0.0.1/$SQL_PORT") 2>/dev/null; }
build_mail() { dotnet build stubs/MailServer/MailServer.csproj -c Release -nologo -v q -clp:ErrorsOnly; }
build_sql() { dotnet build stubs/SqlServer/SqlServer.csproj -c Release -nologo -v q -clp:ErrorsOnly; }
start_sql() {
  if sql_listening; then echo "using the SQL Server replacement already on port $SQL_PORT" >&2; return; fi
  build_sql
  local log; log=$(mktemp)
  dotnet stubs/SqlServer/bin/Release/net10.0/SqlServer.dll --port "$SQL_PORT" --database Database >"$log" 2>&1 &
  SQL_PID=$!
  trap stop_sql EXIT
  for _ in $(seq 1 120); do
    if grep -q "listening on" "$log"; then return; fi
    if ! kill -0 "$SQL_PID" 2>/dev/null; then cat "$log" >&2; echo "SQL Server replacement did not start" >&2; exit 1; fi
    sleep 0.5
  done
  cat "$log" >&2; echo "SQL Server replacement did not start in time" >&2; exit 1
}
WEB_PIDS=""
ensure_web() {
  if ! command -v fastcgi-mono-server4 >/dev/null 2>&1 || ! command -v nginx >/dev/null 2>&1; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-fastcgi-server4 nginx >/dev/null
  fi
}
# xsp4 of Debian's mono-xsp4 4.2 does not start on Mono 6.8 (it needs the TLS classes Mono.Security no longer
# has); its FastCGI server from the same source does, with nginx in front for HTTP.
start_web() {
  local port="${WEB_PORT:-8080}" fcgi=$(( ${WEB_PORT:-8080} + 1 )) conf; conf=$(mktemp -d)
  cat >"$conf/nginx.conf" <<NGINX
daemon off;
master_process off;
error_log stderr;
pid $conf/nginx.pid;
events {}
http {
  access_log off;
  client_body_temp_path $conf/body;
  fastcgi_temp_path $conf/fastcgi;
  server {
    listen 127.0.0.1:$port;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_pass 127.0.0.1:$fcgi;
    }
  }
}
NGINX
  PLATFORM_SETTINGS="$PWD/stubs/Host/platform.settings" fastcgi-mono-server4 /applications=/:"$PWD/web" /socket=tcp:127.0.0.1:$fcgi &
  WEB_PIDS="$!"
  nginx -c "$conf/nginx.conf" &
  WEB_PIDS="$WEB_PIDS $!"
  trap 'stop_web; stop_sql' EXIT
  echo "serving web/ at http://127.0.0.1:$port/ (Ctrl+C stops)" >&2
}
stop_web() { for p in $WEB_PIDS; do kill "$p" 2>/dev/null || true; wait "$p" 2>/dev/null || true; done; WEB_PIDS=""; }
stop_sql() { if [ -n "$SQL_PID" ]; then kill "$SQL_PID" 2>/dev/null || true; wait "$SQL_PID" 2>/dev/null || true; SQL_PID=""; fi; }

case "${1:-}" in
  test)
    ensure_mono; build; build_mail; start_sql
    runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe)
    out=$(mktemp)
    set +e
    mono "$runner" tests/bin/Release/net48/ServiceDesk.Tests.dll -noshadow -xml "$out" "${@:2}"
    rc=$?
    set -e
    python3 - "$out" <<'PY'
import sys, xml.etree.ElementTree as ET
try:
    root = ET.parse(sys.argv[1]).getroot()
    a = [x for x in root.iter("assembly")]
    p = sum(int(x.get("passed", 0)) for x in a); f = sum(int(x.get("failed", 0)) for x in a); s = sum(int(x.get("skipped", 0)) for x in a)
except Exception:
    p, f, s = 0, 1, 0
print(f"{p} passed, {f} failed, {s} skipped")
PY
    exit $rc ;;
  host)
    ensure_mono; build; start_sql
    mono stubs/Host/bin/Release/net48/Host.exe "${@:2}" ;;
  web)
    ensure_mono; ensure_web; build; start_sql; start_web
    wait ;;
  sql)
    build_sql
    exec dotnet stubs/SqlServer/bin/Release/net10.0/SqlServer.dll --port "$SQL_PORT" --database Database ;;
  mail)
    build_mail
    exec dotnet stubs/MailServer/bin/Release/net10.0/MailServer.dll --root "${MAIL_DIR:-work/mail}" \
      --pop3 "${POP3_PORT:-11110}" --imap "${IMAP_PORT:-11143}" ;;
  *)
    sed -n '2,8p' "$0"; exit 2 ;;
esac
