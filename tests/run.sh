#!/usr/bin/env bash
# Builds and runs every test: installs what is missing (Mono, Xvfb, Python 3), starts Xvfb and the
# stand-in server (stubs/standin.py) on this machine, points LAUNCHER_API at it and runs dotnet test.
set -eu
cd "$(dirname "$0")/.."

need=""
command -v mono >/dev/null || need="$need mono-complete"
command -v Xvfb >/dev/null || need="$need xvfb"
command -v python3 >/dev/null || need="$need python3"
if [ -n "$need" ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $need
fi

n=90
while [ -e /tmp/.X11-unix/X$n ] || [ -e /tmp/.X$n-lock ]; do n=$((n + 1)); done
port=${STANDIN_PORT:-8766}
logs=$(mktemp -d)
Xvfb :$n -screen 0 1280x800x24 -nolisten tcp >"$logs/xvfb.log" 2>&1 &
xvfb=$!
python3 stubs/standin.py "$port" >"$logs/standin.log" 2>&1 &
standin=$!
trap 'kill $xvfb $standin 2>/dev/null || true' EXIT
for _ in $(seq 100); do
  [ -e /tmp/.X11-unix/X$n ] && grep -q listening "$logs/standin.log" && break
  sleep 0.1
done

export DISPLAY=:$n LAUNCHER_API=http://127.0.0.1:$port
dotnet test tests/CaldeVan.Tests.csproj "$@"
