#!/usr/bin/env bash
# Starts SOLRANEX on 127.0.0.1: PostgreSQL with db/ applied and the SQL Server stand-in.
# Ports come from settings.env. Installs PostgreSQL from Debian when it is missing.
set -euo pipefail
cd "$(dirname "$0")"
source settings.env

if ! command -v pg_ctlcluster >/dev/null 2>&1; then
  export DEBIAN_FRONTEND=noninteractive
  apt-get update -qq
  apt-get install -y -qq postgresql >/dev/null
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
if [ -z "$(psql_admin "-c \"SELECT 1 FROM pg_database WHERE datname = '$PG_DATABASE'\"")" ]; then
  psql_admin "-c \"CREATE DATABASE $PG_DATABASE OWNER $PG_USER\""
  fresh=1
fi
pg() { psql -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -p "$PG_PORT" -U "$PG_USER" -d "$PG_DATABASE" "$@"; }
if [ -n "${fresh:-}" ]; then pg -f db/schema.sql; fi
for f in db/procedures/*.sql; do pg -f "$f"; done
if [ -n "${fresh:-}" ]; then pg -f db/seed.sql; fi

# The SQL Server stand-in.
dotnet build stubs/SqlServerStandIn -c Release -nologo -clp:ErrorsOnly >/dev/null
if ! (exec 3<>"/dev/tcp/127.0.0.1/$STANDIN_PORT") 2>/dev/null; then
  nohup dotnet stubs/SqlServerStandIn/bin/Release/net10.0/SqlServerStandIn.dll "$STANDIN_PORT" \
    "Host=127.0.0.1;Port=$PG_PORT;Username=$PG_USER;Password=$PG_PASSWORD;Database=$PG_DATABASE" \
    > /tmp/solranex-sqlserver-standin.log 2>&1 &
  for _ in $(seq 50); do (exec 3<>"/dev/tcp/127.0.0.1/$STANDIN_PORT") 2>/dev/null && break; sleep 0.2; done
fi
echo "PostgreSQL on 127.0.0.1:$PG_PORT, SQL Server stand-in on 127.0.0.1:$STANDIN_PORT"
