#!/usr/bin/env bash
# Starts the app on the phone stand-in (stubs/NorveRia.Device) against the API stand-in
# (stubs/NorveRia.Api) on http://127.0.0.1:5080, and stops the API when the phone stand-in ends.
set -euo pipefail
cd "$(dirname "$0")/.."
url=http://127.0.0.1:5080
dotnet build NorveRia.sln -nologo -v q
dotnet stubs/NorveRia.Api/bin/Debug/net10.0/NorveRia.Api.dll --urls "$url" >/dev/null &
api=$!
trap 'kill $api 2>/dev/null' EXIT
until (exec 3<>/dev/tcp/127.0.0.1/5080) 2>/dev/null; do
  kill -0 $api 2>/dev/null || { echo "The API stand-in did not start." >&2; exit 1; }
  sleep 0.5
done
NORVERIA_API_URL=$url dotnet stubs/NorveRia.Device/bin/Debug/net10.0/NorveRia.Device.dll
