#!/usr/bin/env bash
# Stops what start.sh started: Parse Server, the Mandrill stand-in and the PostgreSQL cluster.
cd "$(dirname "$0")"
ROOT=$(cd .. && pwd)
pkill -f "node index.js" || true
pkill -f "node $ROOT/stubs/mandrill/server.js" || true
runuser -u postgres -- /usr/lib/postgresql/15/bin/pg_ctl -D /var/lib/postgresql/multievents -m fast stop >/dev/null 2>&1 || true
