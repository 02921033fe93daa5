#!/usr/bin/env bash
# Installs what is missing (Debian packages), builds, starts the directory stand-in and both sites
# (as ./serve.sh does), then runs all tests. Each start seeds the directory anew.
set -euo pipefail
cd "$(dirname "$0")"
packages="mono-complete mono-fastcgi-server4 nginx-light slapd ldap-utils"
missing=$(for p in $packages; do dpkg -s "$p" >/dev/null 2>&1 || echo "$p"; done)
if [ -n "$missing" ]; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y $missing
fi
./serve.sh check
./serve.sh change
# Mono 6.8 can abort a test host (an assertion while it raises ThreadAbortException, as its LDAP
# client aborts its reader thread on disconnect). A run whose host crashed or hung is run once more on
# a directory seeded anew; a run with failed tests is not. Mono is kept from attaching gdb on a crash.
export MONO_IOMAP=all MONO_DEBUG=no-gdb-backtrace
log=$(mktemp)
for run in 1 2; do
  rc=0; timeout 20m dotnet test Security.slnx 2>&1 | tee "$log" || rc=$?
  if [ $rc = 0 ] || { [ $rc != 124 ] && ! grep -q "Test host process crashed" "$log"; }; then exit $rc; fi
  pkill -f testhost || true
  ./stubs/directory/start.sh
done
exit $rc
