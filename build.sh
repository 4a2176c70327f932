#!/usr/bin/env bash
# Builds the module and assembles site/: platform pages at the root, src/Views in Building/, Web.config, bin/, App_Data/building.db.
set -euo pipefail
root="$(cd "$(dirname "$0")" && pwd)"
site="$root/site"
project="$root/src/Welririx.CDR.Building.csproj"
[ -f "$project" ] || project="$root/stubs/Welririx.Platform/Welririx.Platform.csproj"
dotnet build "$project" -nologo -v quiet -c Debug
out="$(dirname "$project")/bin/Debug/net48"

mkdir -p "$site/App_Data"
rm -rf "$site/bin" "$site/Building"
mkdir -p "$site/bin" "$site/Building"
cp "$out"/*.dll "$site/bin/"
cp "$root"/stubs/Welririx.Platform/Site/* "$site/"
[ -d "$root/src/Views" ] && cp -r "$root"/src/Views/. "$site/Building/"
config="${WELRIRIX_WEB_CONFIG:-$root/src/Web.config}"
[ -f "$config" ] && cp "$config" "$site/Web.config"

db="$site/App_Data/building.db"
if [ ! -f "$db" ]; then
  for sql in "$root/stubs/Welririx.Platform/platform.sql" "$root/src/Database/schema.sql" "$root/src/Database/sample.sql"; do
    [ -f "$sql" ] && sqlite3 "$db" < "$sql"
  done
fi
echo "site assembled in $site"
