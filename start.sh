#!/usr/bin/env bash
# Starts the stand-ins of stubs/ and GarveNex.exe together, under Mono (build first: dotnet build TallyConnector.sln).
# Without a display it runs under Xvfb. The stand-ins stop when the program's window closes.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
# The updater writes a value under the Run key of the current user, which Windows always has and Mono's registry lacks.
mkdir -p ~/.mono/registry/CurrentUser/software/microsoft/windows/currentversion/run
mono stubs/bin/StandIns.exe &
standins=$!
trap 'kill $standins 2>/dev/null' EXIT
cd bin
if [ -n "${DISPLAY:-}" ]; then mono GarveNex.exe; else xvfb-run -a mono GarveNex.exe; fi
