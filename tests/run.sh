#!/usr/bin/env bash
# Builds the program and its tests, starts the NOAA stand-in as the HTTP proxy, then runs the
# tests under Xvfb with a fresh data folder.
set -eu
cd "$(dirname "$0")/.."
dotnet build tests/HurricaneView.Tests.csproj -c Release
port=$(python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
python3 stubs/noaa/server.py "$port" 2>/dev/null &
trap 'kill $!' EXIT
until (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; do sleep 0.2; done
export XDG_DATA_HOME="$(mktemp -d)" MONO_IOMAP=all http_proxy="http://127.0.0.1:$port"
xvfb-run -a mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
    tests/bin/Release/net48/HurricaneView.Tests.dll -noshadow
