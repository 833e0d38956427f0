#!/usr/bin/env bash
# Stand-in for SQL Server: installs MariaDB from Debian's packages where it is missing,
# starts it, creates database Talralor and its user afresh and loads db/Talralor.sql.
# Runs as root with no standard input; safe to run again.
set -euo pipefail
cd "$(dirname "$0")/.."
if ! command -v mariadbd >/dev/null && [ ! -x /usr/sbin/mariadbd ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mariadb-server </dev/null
fi
if ! mariadb-admin ping >/dev/null 2>&1; then
    service mariadb start </dev/null
fi
for i in $(seq 30); do mariadb-admin ping >/dev/null 2>&1 && break; sleep 1; done
mariadb <<'SQL'
DROP DATABASE IF EXISTS Talralor;
CREATE DATABASE Talralor CHARACTER SET utf8mb4;
DROP USER IF EXISTS 'talralor'@'%';
CREATE USER 'talralor'@'%' IDENTIFIED BY 'talralor';
GRANT ALL ON Talralor.* TO 'talralor'@'%';
SQL
mariadb Talralor < db/Talralor.sql
echo "MariaDB is up with database Talralor."
