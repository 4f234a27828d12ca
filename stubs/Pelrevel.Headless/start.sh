#!/bin/sh
# Starts the server stand-in on a free loopback port, points the app at it and runs the phone stand-in;
# the server stops when the program ends. The phone's data (database, preferences, log) stays in
# $PELREVEL_DATA, by default ~/.local/share/pelrevel, from one run to the next, and so does the server's state
# (selfcare-server.json there). $PELREVEL_SERVER_ARGS goes to the server (e.g. --seed FILE: start from that seed).
set -e
export PELREVEL_DATA="${PELREVEL_DATA:-${XDG_DATA_HOME:-$HOME/.local/share}/pelrevel}"
mkdir -p "$PELREVEL_DATA"
PELREVEL_DATA=$(cd "$PELREVEL_DATA" && pwd)
root=$(cd "$(dirname "$0")/../.." && pwd)
cd "$root"
for project in stubs/SelfcareServer stubs/Pelrevel.Headless; do
    dotnet build -nologo -v q "$project" >/dev/null || dotnet build -nologo -v m "$project"
done
port=$(python3 -c 'import socket; s=socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
log="${TMPDIR:-/tmp}/pelrevel-server-$port.log"
dotnet run --no-build --project stubs/SelfcareServer -- "$port" --state "$PELREVEL_DATA/selfcare-server.json" $PELREVEL_SERVER_ARGS >"$log" 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT INT TERM
until curl -s -o /dev/null "http://127.0.0.1:$port/"; do
    kill -0 $server 2>/dev/null || { cat "$log"; exit 1; }
    sleep 0.2
done
export PELREVEL_BASE_SERVER_URL="http://127.0.0.1:$port"
export PELREVEL_SELF_SERVICE_URL="http://127.0.0.1:$port"
export PELREVEL_KEYCLOAK_BASE_URL="http://127.0.0.1:$port/auth/realms/CERPROD_SELF/protocol/openid-connect"
dotnet run --no-build --project stubs/Pelrevel.Headless -- "$@"
