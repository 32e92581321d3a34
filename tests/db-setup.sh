#!/usr/bin/env bash
# Starts MariaDB and PostgreSQL on loopback and creates what tests/DbMetaTests.cs uses:
# user agp (password agp) owning database agp_test on both servers, and allowed to make its own agp_* databases. Run as root; safe to run again.
set -euo pipefail
cd /
service mariadb start || service mysql start
service postgresql start
for i in $(seq 30); do mariadb -u root -e "SELECT 1" >/dev/null 2>&1 && break; sleep 1; done
for i in $(seq 30); do su postgres -c "psql -qAtc 'SELECT 1'" >/dev/null 2>&1 && break; sleep 1; done
mariadb -u root <<'SQL'
CREATE DATABASE IF NOT EXISTS agp_test;
CREATE USER IF NOT EXISTS 'agp'@'localhost' IDENTIFIED BY 'agp';
CREATE USER IF NOT EXISTS 'agp'@'127.0.0.1' IDENTIFIED BY 'agp';
GRANT ALL PRIVILEGES ON `agp\_%`.* TO 'agp'@'localhost';
GRANT ALL PRIVILEGES ON `agp\_%`.* TO 'agp'@'127.0.0.1';
FLUSH PRIVILEGES;
SQL
su postgres -c "psql -qAt" <<'SQL'
SELECT 'CREATE ROLE agp LOGIN PASSWORD ''agp''' WHERE NOT EXISTS (SELECT 1 FROM pg_roles WHERE rolname = 'agp')\gexec
ALTER ROLE agp CREATEDB;
SELECT 'CREATE DATABASE agp_test OWNER agp' WHERE NOT EXISTS (SELECT 1 FROM pg_database WHERE datname = 'agp_test')\gexec
SQL
