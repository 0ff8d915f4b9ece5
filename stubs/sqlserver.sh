#!/bin/bash
# Stands in for SQL Server: starts and stops the SQL Server stand-in (stubs/SqlServer), a TDS
# server on 127.0.0.1:1433 with the SQL Browser answer for instance SQLEXPRESS on UDP 1434.
#   stubs/sqlserver.sh start   builds it, makes its TLS certificate once (trusted by this machine),
#                              starts it in the background and waits until it listens
#   stubs/sqlserver.sh stop
# Settings: MSSQL_SA_PASSWORD, MSSQL_DATA_DIR (see stubs/SqlServer/Program.cs); state, certificate
# and log under MSSQL_STATE_DIR (default /var/opt/mssql).
set -e
HERE=$(cd "$(dirname "$0")" && pwd)
STATE=${MSSQL_STATE_DIR:-/var/opt/mssql}
OUT=$HERE/SqlServer/bin/stand-in
PIDFILE=$STATE/sqlserver.pid
export MSSQL_TLS_CERT=$STATE/tls/sqlserver.crt MSSQL_TLS_KEY=$STATE/tls/sqlserver.key
export MSSQL_DATA_DIR=${MSSQL_DATA_DIR:-$STATE/data}

listening() { (exec 3<>/dev/tcp/127.0.0.1/1433) 2>/dev/null; }

case "$1" in
start)
    mkdir -p "$STATE/tls" "$STATE/log"
    # one start at a time (tests may start it in parallel)
    exec 9>"$STATE/sqlserver.lock"
    flock 9
    if listening; then echo "SQL Server stand-in already listens on 127.0.0.1:1433"; exit 0; fi
    if [ ! -f "$MSSQL_TLS_CERT" ]; then
        openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=localhost" \
            -addext "subjectAltName=DNS:localhost,IP:127.0.0.1" -addext "extendedKeyUsage=serverAuth" \
            -keyout "$MSSQL_TLS_KEY" -out "$MSSQL_TLS_CERT" 2>/dev/null
    fi
    if ! cmp -s "$MSSQL_TLS_CERT" /usr/local/share/ca-certificates/sqlserver-stand-in.crt; then
        cp "$MSSQL_TLS_CERT" /usr/local/share/ca-certificates/sqlserver-stand-in.crt
        update-ca-certificates >/dev/null 2>&1
    fi
    if ! dotnet build "$HERE/SqlServer/SqlServer.csproj" --disable-build-servers -nologo -v q -o "$OUT" >"$STATE/log/build.log" 2>&1; then
        cat "$STATE/log/build.log" >&2
        exit 1
    fi
    nohup dotnet "$OUT/SqlServer.dll" >>"$STATE/log/sqlserver.log" 2>&1 9>&- &
    echo $! >"$PIDFILE"
    for i in $(seq 1 60); do
        if listening; then echo "SQL Server stand-in listens on 127.0.0.1:1433 (log $STATE/log/sqlserver.log)"; exit 0; fi
        sleep 0.5
    done
    echo "SQL Server stand-in did not start; see $STATE/log/sqlserver.log" >&2
    exit 1
    ;;
stop)
    if [ -f "$PIDFILE" ]; then kill "$(cat "$PIDFILE")" 2>/dev/null || true; rm -f "$PIDFILE"; fi
    for i in $(seq 1 20); do listening || exit 0; sleep 0.5; done
    echo "SQL Server stand-in still listens" >&2
    exit 1
    ;;
*)
    echo "usage: $0 start|stop" >&2
    exit 2
    ;;
esac
