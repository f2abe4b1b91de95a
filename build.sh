#!/usr/bin/env bash
# ./build.sh builds the site (web/bin), the editor stand-in and the SQL Server stand-in;
# ./build.sh test also runs the tests against the running site.
set -e
cd "$(dirname "$0")"
dotnet build src/QuameTro.csproj -nologo -v q
mkdir -p stubs/sqlserver/bin
mcs -out:stubs/sqlserver/bin/sqlserver.exe -r:System.Data -r:Mono.Data.Sqlite stubs/sqlserver/*.cs
if [ "${1:-}" = test ]; then
    dotnet test tests/QuameTro.Tests -nologo
fi
