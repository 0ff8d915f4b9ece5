#!/usr/bin/env bash
# Starts and stops the licence center stand-in (stubs/LicenseCenter), which refuses every request.
#   stubs/licensecenter.sh [address]   start it in the background and wait until it listens
#                                      (address: $LICENSE_CENTER_ADDRESS, else
#                                      net.tcp://127.0.0.1:8734/LicenseCenter, install.sh's default)
#   stubs/licensecenter.sh stop        stop it
# Builds it first when CONFIGURATION's build (Debug) is missing. Its log: $STATE_DIR/licensecenter.log
# (STATE_DIR: /tmp/mivovan-licensecenter).
set -e
REPO="$(cd "$(dirname "$0")/.." && pwd)"
CONFIGURATION="${CONFIGURATION:-Debug}"
STATE_DIR="${STATE_DIR:-/tmp/mivovan-licensecenter}"
PIDFILE="$STATE_DIR/licensecenter.pid"
PROGRAM="$REPO/stubs/LicenseCenter/bin/$CONFIGURATION/net48/LicenseCenter.exe"
mkdir -p "$STATE_DIR"

stop() {
    if [ -f "$PIDFILE" ]; then
        pid="$(cat "$PIDFILE")"
        if kill -0 "$pid" 2>/dev/null; then
            kill "$pid"
            for i in $(seq 50); do
                kill -0 "$pid" 2>/dev/null || break
                sleep 0.1
            done
        fi
        rm -f "$PIDFILE"
    fi
}

if [ "$1" = "stop" ]; then
    stop
    exit 0
fi

ADDRESS="${1:-${LICENSE_CENTER_ADDRESS:-net.tcp://127.0.0.1:8734/LicenseCenter}}"
HOSTPORT="${ADDRESS#*://}"
HOSTPORT="${HOSTPORT%%/*}"
HOST="${HOSTPORT%:*}"
PORT="${HOSTPORT##*:}"
[ "$HOST" = "localhost" ] && HOST=127.0.0.1

if [ ! -f "$PROGRAM" ]; then
    dotnet build "$REPO/stubs/LicenseCenter/LicenseCenter.csproj" -c "$CONFIGURATION" >&2
fi

stop
nohup mono "$PROGRAM" "$ADDRESS" >"$STATE_DIR/licensecenter.log" 2>&1 </dev/null &
echo $! >"$PIDFILE"
for i in $(seq 300); do
    if (exec 3<>"/dev/tcp/$HOST/$PORT") 2>/dev/null; then
        echo "licence center stand-in listening on $ADDRESS (pid $(cat "$PIDFILE"))"
        exit 0
    fi
    if ! kill -0 "$(cat "$PIDFILE")" 2>/dev/null; then
        cat "$STATE_DIR/licensecenter.log" >&2
        rm -f "$PIDFILE"
        exit 1
    fi
    sleep 0.1
done
echo "licence center stand-in did not start listening on $ADDRESS" >&2
cat "$STATE_DIR/licensecenter.log" >&2
stop
exit 1
