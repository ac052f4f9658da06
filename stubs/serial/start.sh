#!/bin/bash
# Starts the program against the controller stand-in: a socat pty pair (stand-in for a serial
# cable), the program on one end and stubs/Device on the other, in the foreground so that state
# lines typed here reach it. Closing the window or Ctrl-C stops the rest.
# Usage: stubs/serial/start.sh [STATEFILE]   (after: dotnet build stubs/Device/Device.csproj && dotnet build src)
root="$(cd "$(dirname "$0")/../.." && pwd)"
state="${1:-$root/stubs/Device/ecu.txt}"
dir="$(mktemp -d)"
gcc -shared -fPIC -o "$dir/ptyshim.so" "$root/stubs/serial/ptyshim.c" -ldl || exit 1
socat pty,raw,echo=0,link="$dir/program" pty,raw,echo=0,link="$dir/device" & socat=$!
for n in $(seq 50); do [ -e "$dir/program" ] && [ -e "$dir/device" ] && break; sleep 0.1; done
export LD_PRELOAD="$dir/ptyshim.so"
mono "$root/src/bin/Debug/net48/Configurator.exe" "$dir/program" & program=$!
trap 'kill $program $socat 2>/dev/null; rm -rf "$dir"' EXIT
( while kill -0 $program 2>/dev/null; do sleep 0.5; done; pkill -f "Device.exe $dir/device" ) &
mono "$root/stubs/Device/bin/Debug/net48/Device.exe" "$dir/device" "$state"
