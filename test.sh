#!/usr/bin/env bash
# Installs what is missing (Debian packages), builds, starts the directory stand-in and both sites
# (as ./serve.sh does), then runs all tests. Each start seeds the directory anew.
set -eu
cd "$(dirname "$0")"
packages="mono-complete mono-fastcgi-server4 nginx-light slapd ldap-utils"
missing=$(for p in $packages; do dpkg -s "$p" >/dev/null 2>&1 || echo "$p"; done)
if [ -n "$missing" ]; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y $missing
fi
./serve.sh check
./serve.sh change
MONO_IOMAP=all dotnet test Security.slnx
