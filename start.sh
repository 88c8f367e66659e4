#!/usr/bin/env bash
# Starts SOLRANEX on 127.0.0.1: PostgreSQL with db/ applied, the SQL Server stand-in, the outside hosts' stand-ins and the web apps
# (CubeServer, and as they come PayInterface, INVCHost, Portal) under fastcgi-mono-server4 behind nginx.
# Ports come from settings.env. Installs PostgreSQL, Mono's FastCGI server, nginx and ClamAV from Debian when missing.
# `bash start.sh db` brings up only PostgreSQL and the stand-in (what the tests need);
# SOLRANEX_FRESH_DB=1 starts from a new, empty database.
set -euo pipefail
cd "$(dirname "$0")"
source settings.env

need=""
command -v pg_ctlcluster >/dev/null 2>&1 || need="$need postgresql"
if [ "${1:-}" != db ]; then
  command -v fastcgi-mono-server4 >/dev/null 2>&1 || need="$need mono-fastcgi-server4"
  command -v nginx >/dev/null 2>&1 || need="$need nginx-light"
  command -v clamscan >/dev/null 2>&1 || need="$need clamav" # the portal's uploads are scanned (stubs/AntiVirus)
  command -v javac >/dev/null 2>&1 || need="$need default-jdk-headless" # the touch points encryption (stubs/TouchPointsEncryption)
fi
if [ -n "$need" ]; then
  export DEBIAN_FRONTEND=noninteractive
  apt-get update -qq
  apt-get install -y -qq $need >/dev/null
fi
# ClamAV without a downloaded signature database (no network here) scans with the EICAR test signature.
if [ "${1:-}" != db ] && [ -d /var/lib/clamav ] && ! ls /var/lib/clamav/*.[cn][vld][db] >/dev/null 2>&1; then
  cp stubs/AntiVirus/test-signatures.ndb /var/lib/clamav/
fi

# PostgreSQL: the Debian cluster on PG_PORT, with the product's role and database.
version=$(ls /usr/lib/postgresql | sort -n | tail -1)
if ! pg_lsclusters -h | grep -q "^$version main"; then pg_createcluster "$version" main >/dev/null; fi
sed -i "s/^#\?port = .*/port = $PG_PORT/" "/etc/postgresql/$version/main/postgresql.conf"
pg_ctlcluster "$version" main status >/dev/null 2>&1 || pg_ctlcluster "$version" main start
export PGPASSWORD=$PG_PASSWORD
psql_admin() { su postgres -c "psql -p $PG_PORT -qAt $*"; }
if [ -z "$(psql_admin "-c \"SELECT 1 FROM pg_roles WHERE rolname = '$PG_USER'\"")" ]; then
  psql_admin "-c \"CREATE ROLE $PG_USER LOGIN PASSWORD '$PG_PASSWORD'\""
fi
if [ -n "${SOLRANEX_FRESH_DB:-}" ]; then # .ci/run: a new database each run
  pkill -f "StandIn.dll" || true # every stand-in starts again too (the bank host's card balances, the wallets, ...)
  psql_admin "-c \"DROP DATABASE IF EXISTS $PG_DATABASE\""
  rm -rf /tmp/solranex/logs # the log files (PathToSaveLogs, db/seed.sql) keep each entry under its database row's id
fi
if [ -z "$(psql_admin "-c \"SELECT 1 FROM pg_database WHERE datname = '$PG_DATABASE'\"")" ]; then
  psql_admin "-c \"CREATE DATABASE $PG_DATABASE OWNER $PG_USER\""
  fresh=1
fi
pg() { psql -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -p "$PG_PORT" -U "$PG_USER" -d "$PG_DATABASE" "$@"; }
if [ -n "${fresh:-}" ]; then pg -f db/schema.sql; fi
for f in db/procedures/*.sql; do pg -f "$f"; done
if [ -n "${fresh:-}" ]; then pg -v bankhost_port="$BANKHOST_PORT" -v payhosts_port="$PAYHOSTS_PORT" -f db/seed.sql; fi

# The SQL Server stand-in.
dotnet build stubs/SqlServerStandIn -c Release -nologo -clp:ErrorsOnly -nodeReuse:false -p:UseSharedCompilation=false >/dev/null
if ! (exec 3<>"/dev/tcp/127.0.0.1/$STANDIN_PORT") 2>/dev/null; then
  nohup dotnet stubs/SqlServerStandIn/bin/Release/net10.0/SqlServerStandIn.dll "$STANDIN_PORT" \
    "Host=127.0.0.1;Port=$PG_PORT;Username=$PG_USER;Password=$PG_PASSWORD;Database=$PG_DATABASE" \
    > /tmp/solranex-sqlserver-standin.log 2>&1 &
  for _ in $(seq 50); do (exec 3<>"/dev/tcp/127.0.0.1/$STANDIN_PORT") 2>/dev/null && break; sleep 0.2; done
fi
echo "PostgreSQL on 127.0.0.1:$PG_PORT, SQL Server stand-in on 127.0.0.1:$STANDIN_PORT"

# The stand-ins of outside hosts (stubs/), each on its port of settings.env, logging to $RUN_DIR/<name>.log.
mkdir -p "$RUN_DIR"
standin() { # project, port, arguments after the port
  local name=$1 port=$2; shift 2
  dotnet build "stubs/$name" -c Release -nologo -clp:ErrorsOnly -nodeReuse:false -p:UseSharedCompilation=false >/dev/null
  if ! (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; then
    nohup dotnet "stubs/$name/bin/Release/net10.0/$name.dll" "$port" "$@" > "$RUN_DIR/$name.log" 2>&1 &
    for _ in $(seq 50); do (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break; sleep 0.2; done
  fi
  echo "$name on 127.0.0.1:$port"
}
# The SMS gateways (HTTP) and the mail server (SMTP): GET /messages lists the SMS, GET /mails the e-mails ($RUN_DIR/mail).
standin MessagingStandIn "$SMS_PORT" "$SMTP_PORT" "$RUN_DIR/mail"
# The banks' hosts: the HTTP gateway on BANKHOST_PORT, the ISO 8583 host of message format N on BANKHOST_PORT + N.
standin BankHostStandIn "$BANKHOST_PORT" stubs/BankHostStandIn/cards.txt
standin BillerStandIn "$BILLER_PORT" "$BILLER_SECRET_KEY"
standin UrlShortenerStandIn "$SHORTENER_PORT" "$SHORTENER_TOKEN"
# The PWMS (Meeza Digital wallet) API: wallets (some with a PIN and balance in wallets.json), deposits, OTP transfers.
standin PWMSStandIn "$PWMS_PORT" stubs/PWMSStandIn/wallets.json
# The MTN MoMo API: collection and disbursement, its API users and wallets in wallets.json.
standin MomoApiStandIn "$MOMO_PORT" stubs/MomoApiStandIn/wallets.json
# The pay page's delivery (YellowBird) and loyalty points (RENMETEC touch points) hosts and the Benefit gateway; GET
# /deliveries lists the deliveries, GET /touchpoints the one-time codes sent to the card holders.
standin PayHostsStandIn "$PAYHOSTS_PORT" stubs/PayHostsStandIn/touchpoints.txt stubs/PayHostsStandIn/benefit.txt
[ "${1:-}" = db ] && exit 0

# The touch points host's encryption library, which the Cube runs from its ExternalLib folder.
mkdir -p "$RUN_DIR/touchpoints" CubeServer/ExternalLib
javac -d "$RUN_DIR/touchpoints" stubs/TouchPointsEncryption/EncryptionAESGCMNoPadding.java
jar --create --file CubeServer/ExternalLib/EncryptionAESGCMNoPadding.jar --main-class EncryptionAESGCMNoPadding -C "$RUN_DIR/touchpoints" .

# The web apps (the pay page writes its errors to its App_Data/Logs).
mkdir -p PayInterface/App_Data/Logs
dotnet build SOLRANEX.sln -c Release -nologo -clp:ErrorsOnly -nodeReuse:false -p:UseSharedCompilation=false >/dev/null
servers=""
serve() { # app folder, HTTP port, FastCGI port
  local app=$1 port=$2 fcgi=$3
  [ -f "$app/bin/$app.dll" ] || return 0
  pkill -f "fastcgi-mono-server4.*tcp:127.0.0.1:$fcgi" || true
  for _ in $(seq 50); do (exec 3<>"/dev/tcp/127.0.0.1/$fcgi") 2>/dev/null || break; sleep 0.2; done # the old one gone
  (cd "$app" && exec nohup fastcgi-mono-server4 "/applications=/:$PWD/" "/socket=tcp:127.0.0.1:$fcgi") \
    < /dev/null > "$RUN_DIR/$app.log" 2>&1 &
  servers="$servers
  server {
    listen 127.0.0.1:$port;
    root $PWD/$app;
    location / {
      fastcgi_pass 127.0.0.1:$fcgi;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO \"\";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
    }
  }"
  echo "$app on http://127.0.0.1:$port"
}
serve CubeServer "$CUBE_PORT" "$CUBE_FCGI_PORT"
serve PayInterface "$PAY_PORT" "$PAY_FCGI_PORT"
serve INVCHost "$INVC_PORT" "$INVC_FCGI_PORT"
serve Portal "$PORTAL_PORT" "$PORTAL_FCGI_PORT"
cat > "$RUN_DIR/nginx.conf" <<NGINX
worker_processes 1;
pid $RUN_DIR/nginx.pid;
error_log $RUN_DIR/nginx-error.log;
events { worker_connections 256; }
http {
  access_log $RUN_DIR/nginx-access.log;
  client_body_temp_path $RUN_DIR/body; fastcgi_temp_path $RUN_DIR/fastcgi;
  proxy_temp_path $RUN_DIR/proxy; uwsgi_temp_path $RUN_DIR/uwsgi; scgi_temp_path $RUN_DIR/scgi;
  include /etc/nginx/mime.types;
  $servers
}
NGINX
if [ -f "$RUN_DIR/nginx.pid" ] && kill -0 "$(cat "$RUN_DIR/nginx.pid")" 2>/dev/null; then
  nginx -c "$RUN_DIR/nginx.conf" -s reload </dev/null >/dev/null 2>&1
else
  nginx -c "$RUN_DIR/nginx.conf" </dev/null >/dev/null 2>&1
fi
# The CubeServer's application (and with it Hangfire's jobs and the MoMo poller) starts with its first request.
for _ in $(seq 120); do
  [ "$(curl -s -o /dev/null -w '%{http_code}' -m 120 -X POST "http://127.0.0.1:$CUBE_PORT/Cube/Start")" = 502 ] || break
  sleep 1
done
