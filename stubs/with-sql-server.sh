#!/usr/bin/env bash
# Runs a command beside the SQL Server stand-in (SqlServerStandIn/, not SQL Server): sets up a
# throwaway Kerberos realm in a temporary folder (Integrated Security needs a ticket for
# MSSQLSvc/localhost:1433), builds and starts the stand-in on 127.0.0.1:1433, runs the command
# with KRB5_CONFIG and KRB5CCNAME set, stops what it started and returns the command's exit code.
# Usage: stubs/with-sql-server.sh COMMAND [ARGS...]
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
work=$(mktemp -d)
realm=STANDIN.LOCAL
kdc_port=18088
password=standin-password

cleanup() {
    [ -n "${server_pid:-}" ] && kill "$server_pid" 2>/dev/null || true
    [ -f "$work/kdc.pid" ] && kill "$(cat "$work/kdc.pid")" 2>/dev/null || true
    rm -rf "$work"
}
trap cleanup EXIT

cat > "$work/krb5.conf" <<CONF
[libdefaults]
    default_realm = $realm
    dns_lookup_kdc = false
    dns_lookup_realm = false
[realms]
    $realm = {
        kdc = 127.0.0.1:$kdc_port
    }
CONF
cat > "$work/kdc.conf" <<CONF
[kdcdefaults]
    kdc_ports = $kdc_port
    kdc_tcp_ports = $kdc_port
[realms]
    $realm = {
        database_name = $work/principal
        key_stash_file = $work/stash
        acl_file = $work/kadm5.acl
    }
CONF
touch "$work/kadm5.acl"
export KRB5_CONFIG="$work/krb5.conf" KRB5_KDC_PROFILE="$work/kdc.conf" KRB5CCNAME="FILE:$work/ccache"

kdb5_util create -s -r "$realm" -P "$password" > /dev/null
kadmin.local -q "addprinc -pw $password $(whoami)" > /dev/null
# Mono's SqlClient asks for MSSQLSvc/localhost here; the name with the port is there for clients that keep it.
kadmin.local -q "addprinc -randkey MSSQLSvc/localhost" > /dev/null
kadmin.local -q "addprinc -randkey MSSQLSvc/localhost:1433" > /dev/null
krb5kdc -P "$work/kdc.pid"
for _ in $(seq 50); do echo "$password" | kinit "$(whoami)" > /dev/null 2>&1 && break; sleep 0.2; done
klist -s

dotnet build "$here/SqlServerStandIn" -v q -nologo -o "$work/stand-in" > /dev/null
mono "$work/stand-in/SqlServerStandIn.exe" 1433 &
server_pid=$!
for _ in $(seq 100); do (exec 3<>/dev/tcp/127.0.0.1/1433) 2>/dev/null && break; sleep 0.1; done

"$@"
