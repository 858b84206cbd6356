#!/bin/sh
# The README's test command: starts what start.sh starts, reloads the database with tests/data.sql, runs the tests.
set -e
cd "$(dirname "$0")/.."
./start.sh
mysql --default-character-set=utf8mb4 posinventory < tests/data.sql
dotnet test tests
