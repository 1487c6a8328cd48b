#!/usr/bin/env bash
# Starts the local LDAP server that stands in for the domain's directory: Debian's slapd on 127.0.0.1, port $1
# (default 3890), with the schema and the domain of this folder loaded into a fresh database under $2
# (default /tmp/fscr-ldap). Prints nothing; slapd runs in the background until it is stopped.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
port="${1:-3890}"
dir="${2:-/tmp/fscr-ldap}"
[ -f "$dir/slapd.pid" ] && kill "$(cat "$dir/slapd.pid")" 2>/dev/null && sleep 1 || true
rm -rf "$dir"
mkdir -p "$dir/db"
cat > "$dir/slapd.conf" <<CONF
include /etc/ldap/schema/core.schema
include /etc/ldap/schema/cosine.schema
include /etc/ldap/schema/inetorgperson.schema
include $here/fscr.schema
pidfile $dir/slapd.pid
modulepath /usr/lib/ldap
moduleload back_mdb
database mdb
suffix "dc=fscr,dc=test"
rootdn "cn=admin,dc=fscr,dc=test"
directory $dir/db
access to * by * read
CONF
slapadd -f "$dir/slapd.conf" -l "$here/domain.ldif" 2>/dev/null
slapd -f "$dir/slapd.conf" -h "ldap://127.0.0.1:$port/"
for i in $(seq 1 50); do ldapsearch -x -H "ldap://127.0.0.1:$port" -b "dc=fscr,dc=test" -s base dn >/dev/null 2>&1 && exit 0; sleep 0.1; done
echo "slapd did not start" >&2
exit 1
