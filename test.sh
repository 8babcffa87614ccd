#!/usr/bin/env bash
# Installs and starts MariaDB where needed, creates bddemo with the schema, then runs the tests.
set -euo pipefail
cd "$(dirname "$0")"

if [ ! -x /usr/sbin/mariadbd ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mariadb-server
fi
service mariadb start

mariadb -u root <<'SQL'
DROP DATABASE IF EXISTS bddemo;
CREATE DATABASE bddemo;
CREATE USER IF NOT EXISTS 'lorlerio'@'%' IDENTIFIED BY 'lorlerio';
GRANT ALL PRIVILEGES ON bddemo.* TO 'lorlerio'@'%';
SQL
mariadb -u root bddemo < LorleRio/src/LorleRio/Data/schema.sql

dotnet test LorleRio.slnx
