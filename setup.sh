#!/usr/bin/env bash
# Installs what the module needs to build, test and start (Debian packages); quiet when all is there.
set -euo pipefail
pkgs="mono-devel mono-fastcgi-server4 nginx-light libmono-sqlite4.0-cil sqlite3"
missing=""
for p in $pkgs; do
  dpkg-query -W -f='${Status}' "$p" 2>/dev/null | grep -q "install ok installed" || missing="$missing $p"
done
if [ -n "$missing" ]; then
  export DEBIAN_FRONTEND=noninteractive
  apt-get update -qq >/dev/null
  apt-get install -y -qq $missing >/dev/null
fi
