#!/usr/bin/env bash
# Starts the stub service on 127.0.0.1:5080, then the app on the device stand-in (one command a
# line on standard input; see README.md).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build PelraVel.sln -nologo -v q >&2
dotnet run --no-build --project stubs/PelraVelService -- --urls http://127.0.0.1:5080 >/dev/null &
service=$!
trap 'kill $service 2>/dev/null' EXIT
until (exec 3<>/dev/tcp/127.0.0.1/5080) 2>/dev/null; do sleep 0.2; done
export PELRAVEL_SERVICE_URL=http://127.0.0.1:5080/
export PELRAVEL_STORE_URL="http://127.0.0.1:5080/store/apps/details?id="
dotnet run --no-build --project stubs/Android/Launcher
