#!/usr/bin/env bash
# Starts the taquilla on this machine: builds the solution, sets up the printer stand-in
# (stubs/winspool), starts the betting-server stand-in (stubs/ApuestaServidor) on 127.0.0.1:5080
# and runs the client on Mono, under xvfb-run when there is no display.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build Apuestas.sln -nologo -v q
bin=src/Apuesta.Taquilla/bin/Debug/net48
bash stubs/winspool/setup.sh "$bin"
dotnet stubs/ApuestaServidor/bin/Debug/net10.0/ApuestaServidor.dll 5080 &
servidor=$!
trap 'kill $servidor' EXIT
for _ in $(seq 100); do curl -s -o /dev/null http://127.0.0.1:5080/api/v1/hora && break; sleep 0.2; done
if [ -n "${DISPLAY:-}" ]; then mono "$bin/Apuesta.Taquilla.exe"
else xvfb-run -a -s "-screen 0 1366x768x24" mono "$bin/Apuesta.Taquilla.exe"; fi
