#!/usr/bin/env bash
# 建立 test_db, 编译 (含示例), 在 Mono 下运行测试
set -euo pipefail
cd "$(dirname "$0")"

mysqladmin ping >/dev/null 2>&1 || service mariadb start
mysql <<'SQL'
DROP DATABASE IF EXISTS test_db;
CREATE DATABASE test_db DEFAULT CHARSET utf8mb4;
CREATE OR REPLACE USER 'test_station'@'localhost' IDENTIFIED BY 'test_station';
GRANT ALL ON test_db.* TO 'test_station'@'localhost';
SQL
mysql --default-character-set=utf8mb4 test_db < src/test_db.sql
export TEST_DB_CONNSTR="server=127.0.0.1;port=3306;database=test_db;user id=test_station;password=test_station;Charset=utf8"

dotnet build example/Example.csproj -nologo -v q
dotnet build tests/Tests.csproj -nologo -v q
cd tests/bin/Debug/net48
xvfb-run -a mono xunit.console.exe Tests.dll
