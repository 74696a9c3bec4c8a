#!/bin/sh
# Starts a local MariaDB server on 127.0.0.1:3306 with a data folder of its own (.db/ in the repo),
# makes the program's user and, the first time (or with --reset), loads db/schema.sql and
# db/seed.sql into the database that config.cfg names. Usage: db/start.sh [--reset]
set -e
ROOT=$(cd "$(dirname "$0")/.." && pwd)
DATA="$ROOT/.db"
SOCK="$DATA/mysqld.sock"
cfg() { sed -n "s/^$1=//p" "$ROOT/config.cfg" | tr -d '\r'; }
DB=$(cfg database)
PW=$(cfg password)

if [ ! -d "$DATA/data/mysql" ]; then
  mkdir -p "$DATA/data"
  mariadb-install-db --datadir="$DATA/data" --user="$(id -un)" --auth-root-authentication-method=socket >"$DATA/install.log" 2>&1
fi
if ! mariadb-admin --socket="$SOCK" -uroot ping >/dev/null 2>&1; then
  mariadbd --datadir="$DATA/data" --socket="$SOCK" --port=3306 --bind-address=127.0.0.1 \
    --pid-file="$DATA/mysqld.pid" --log-error="$DATA/error.log" --user="$(id -un)" >/dev/null 2>&1 &
  i=0
  until mariadb-admin --socket="$SOCK" -uroot ping >/dev/null 2>&1; do
    i=$((i+1)); [ $i -gt 60 ] && { cat "$DATA/error.log"; exit 1; }
    sleep 1
  done
fi
SQL="mariadb --socket=$SOCK -uroot"
$SQL -e "create user if not exists 'daycare'@'%' identified by '$PW'; create user if not exists 'daycare'@'localhost' identified by '$PW';
  grant all on *.* to 'daycare'@'%'; grant all on *.* to 'daycare'@'localhost';"
if [ "$1" = "--reset" ]; then
  $SQL -e "drop database if exists \`$DB\`; drop database if exists \`${DB}_billing\`"
fi
if [ -z "$($SQL -N -e "show databases like '$DB'")" ]; then
  $SQL -e "create database \`$DB\`"
  $SQL "$DB" < "$ROOT/db/schema.sql"
  $SQL "$DB" < "$ROOT/db/seed.sql"
fi
if [ -z "$($SQL -N -e "show databases like '${DB}_billing'")" ]; then
  $SQL -e "create database \`${DB}_billing\`"
  $SQL "${DB}_billing" < "$ROOT/db/billing.sql"
fi
echo "MariaDB on 127.0.0.1:3306, database $DB"
