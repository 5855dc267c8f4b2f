#!/usr/bin/env bash
# Starts the backend of MultiEventsApp and returns once it is up: PostgreSQL (127.0.0.1:5499),
# Parse Server (http://127.0.0.1:1337/parse) and the Mandrill stand-in (http://127.0.0.1:1338),
# then loads the sample data once. Running it again while everything is up does nothing.
set -euo pipefail
cd "$(dirname "$0")"
ROOT=$(cd .. && pwd)
PG=/usr/lib/postgresql/15/bin
PGDATA=/var/lib/postgresql/multievents
PGPORT=5499

up() { curl -fsS -o /dev/null --max-time 2 "$1" 2>/dev/null; }
mail_up() { [ "$(curl -s -o /dev/null -w '%{http_code}' --max-time 2 http://127.0.0.1:1338/ 2>/dev/null)" = 404 ]; }
pg_up() { runuser -u postgres -- "$PG/pg_ctl" -D "$PGDATA" status >/dev/null 2>&1; }

if [ -x "$PG/pg_ctl" ] && pg_up && up http://127.0.0.1:1337/parse/health && mail_up; then
  node seed.js
  exit 0
fi

if [ ! -x "$PG/initdb" ]; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y postgresql
fi

if [ ! -f "$PGDATA/PG_VERSION" ]; then
  mkdir -p "$PGDATA" && chown postgres:postgres "$PGDATA" && chmod 700 "$PGDATA"
  runuser -u postgres -- "$PG/initdb" -D "$PGDATA" -U postgres --auth-local=peer --auth-host=scram-sha-256 >/dev/null
  cat >> "$PGDATA/postgresql.conf" <<EOF
listen_addresses = '127.0.0.1'
port = $PGPORT
unix_socket_directories = '$PGDATA'
EOF
fi
if ! pg_up; then
  runuser -u postgres -- "$PG/pg_ctl" -D "$PGDATA" -l "$PGDATA/postgres.log" -w start >/dev/null
fi
psql_pg() { runuser -u postgres -- "$PG/psql" -h "$PGDATA" -p $PGPORT -U postgres -tAq "$@"; }
if [ "$(psql_pg -c "SELECT 1 FROM pg_roles WHERE rolname = 'multievents'")" != 1 ]; then
  psql_pg -c "CREATE ROLE multievents LOGIN PASSWORD 'multievents'"
  psql_pg -c "CREATE DATABASE multievents OWNER multievents"
fi

[ -d node_modules ] || npm ci --no-audit --no-fund --loglevel=error >/dev/null
mkdir -p logs
if ! up http://127.0.0.1:1337/parse/health; then
  nohup setsid node index.js >> logs/parse-server.log 2>&1 < /dev/null &
fi
if ! mail_up; then
  nohup setsid node "$ROOT/stubs/mandrill/server.js" >> logs/mandrill.log 2>&1 < /dev/null &
fi

for i in $(seq 1 60); do
  up http://127.0.0.1:1337/parse/health && mail_up && break
  [ "$i" = 60 ] && { echo "backend did not start, see server/logs/" >&2; exit 1; }
  sleep 1
done
node seed.js
