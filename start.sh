#!/usr/bin/env bash
# Starts QUALANIX the way its users start it: the database stand-in (stubs/TdsServer) on
# 127.0.0.1:1433, which creates the database from src/Database/qualityindicators.sql when there is
# none yet, then the program under Mono (under Xvfb when there is no display).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build QUALANIX.slnx -v q -nologo >/dev/null
mkdir -p data
dotnet stubs/TdsServer/bin/Debug/net10.0/TdsServer.dll --db data/qualityindicators.db --init src/Database/qualityindicators.sql >data/tds.log 2>&1 &
server=$!
trap 'kill $server' EXIT
until grep -q listening data/tds.log; do kill -0 $server; sleep 0.2; done
cd src/bin/Debug/net48
display=()
[ -n "${DISPLAY:-}" ] || display=(xvfb-run -a -s "-screen 0 1280x1024x24")
MONO_IOMAP=all "${display[@]}" mono QUALANIX.exe "$@"
