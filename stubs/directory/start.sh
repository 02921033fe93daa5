#!/usr/bin/env bash
# Stand-in for Active Directory: starts slapd on 127.0.0.1 with a fresh copy of seed.ldif.
# A second start stops the running one and seeds it anew, so every start gives the same users.
set -eu
PORT=3890
SUFFIX="dc=example,dc=test"
here=$(cd "$(dirname "$0")" && pwd)
dir=${DIRECTORY_STUB_DIR:-/tmp/mitanix-directory}
if [ -f "$dir/slapd.pid" ]; then kill "$(cat "$dir/slapd.pid")" 2>/dev/null || true; sleep 1; fi
rm -rf "$dir" && mkdir -p "$dir/db"
now=$(( ($(date +%s) + 11644473600) * 10000000 ))
sed -e "s|@DIR@|$dir|g" -e "s|@HERE@|$here|g" -e "s|@SUFFIX@|$SUFFIX|g" "$here/slapd.conf" > "$dir/slapd.conf"
sed -e "s|@SUFFIX@|$SUFFIX|g" -e "s|@NOW@|$now|g" "$here/seed.ldif" | slapadd -q -f "$dir/slapd.conf"
slapd -f "$dir/slapd.conf" -h "ldap://127.0.0.1:$PORT/"
for _ in $(seq 50); do
  ldapsearch -x -H "ldap://127.0.0.1:$PORT" -b "" -s base >/dev/null 2>&1 && exit 0
  sleep 0.2
done
echo "slapd did not start on 127.0.0.1:$PORT" >&2; exit 1
