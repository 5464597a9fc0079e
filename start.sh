#!/usr/bin/env bash
# Starts the stand-ins of stubs/ (unless they run already) and GarveNex.exe, under Mono (build first: dotnet build
# TallyConnector.sln). Without a display it runs under Xvfb. The stand-ins keep running after the program ends, so that
# the updater can stop and restart it against them; stop them with: pkill -f stubs/bin/StandIns.exe
set -euo pipefail
cd "$(dirname "$0")"
[ -n "${DISPLAY:-}" ] || exec xvfb-run -a "$0" "$@"
export MONO_IOMAP=all
# The updater writes a value under the Run key of the current user, which Windows always has and Mono's registry lacks.
mkdir -p ~/.mono/registry/CurrentUser/software/microsoft/windows/currentversion/run
if ! pgrep -f stubs/bin/StandIns.exe > /dev/null; then nohup mono stubs/bin/StandIns.exe > /dev/null 2>&1 & fi
cd bin
mono GarveNex.exe || true
# Update now and the updaters stop the program and start it again: wait for them, so that a display started here stays.
while pgrep -f "$PWD/(GarveNex|ElmeRenTallyConnectorUpdate|RollbackUpdater).exe" > /dev/null; do sleep 1; done
