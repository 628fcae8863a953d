#!/usr/bin/env bash
# Runs the app headless: builds, starts the club service stand-in (stubs/ClubApi) on 127.0.0.1, waits until it
# answers, then starts the runner that does the device's part (stubs/Android.Runner) against it. Arguments go
# to the runner, e.g.  bash stubs/run.sh --package nl.example.my_club --data /tmp/sybedex --camera
# The service stops when the runner ends. PORT (default 5005, else the next free one) can be set.
set -e
cd "$(dirname "$0")/.."

for project in stubs/ClubApi stubs/Android.Runner; do
    out=$(dotnet build $project -nologo -v q 2>&1) || { echo "$out" >&2; exit 1; }
done

port=${PORT:-5005}
while (echo > /dev/tcp/127.0.0.1/$port) 2>/dev/null; do port=$((port + 1)); done
log=$(mktemp -t clubapi.XXXXXX.log)
dotnet stubs/ClubApi/bin/Debug/net10.0/ClubApi.dll --urls http://127.0.0.1:$port >"$log" 2>&1 &
service=$!
trap 'kill $service 2>/dev/null; rm -f "$log"' EXIT

for i in $(seq 1 100); do
    curl -s -o /dev/null http://127.0.0.1:$port/proefabbo && break
    kill -0 $service 2>/dev/null || { cat "$log" >&2; echo "club service did not start" >&2; exit 1; }
    sleep 0.2
done
echo "club service on http://127.0.0.1:$port/" >&2

dotnet stubs/Android.Runner/bin/Debug/net10.0/Android.Runner.dll --api http://127.0.0.1:$port/ --host google.com=127.0.0.1:$port "$@"
