#!/bin/sh
# Starts MariaDB, creates the database, its user and the tables of db/schema.sql where they are missing, builds src,
# and serves it with fastcgi-mono-server4 behind nginx at http://127.0.0.1:8080/costanalysisreport.aspx
set -e
cd "$(dirname "$0")"
mkdir -p run
service mariadb start
mysql -e "CREATE DATABASE IF NOT EXISTS posinventory CHARACTER SET utf8mb4; CREATE USER IF NOT EXISTS 'pos'@'127.0.0.1' IDENTIFIED BY 'pos'; GRANT ALL ON posinventory.* TO 'pos'@'127.0.0.1';"
mysql --default-character-set=utf8mb4 posinventory < db/schema.sql
dotnet build src -c Release -v q -nologo
[ -f run/fastcgi.pid ] && kill "$(cat run/fastcgi.pid)" 2>/dev/null || true
[ -f run/nginx.pid ] && nginx -p "$PWD/" -c nginx.conf -s stop 2>/dev/null || true
sleep 1
nohup fastcgi-mono-server4 /applications=/:"$PWD/src/" /socket=tcp:127.0.0.1:9000 > run/fastcgi.log 2>&1 &
echo $! > run/fastcgi.pid
nginx -p "$PWD/" -c nginx.conf
for i in $(seq 1 60)
do
    curl -sf -o /dev/null http://127.0.0.1:8080/costanalysisreport.aspx && exit 0
    sleep 2
done
echo "the page did not answer; see run/" >&2
exit 1
