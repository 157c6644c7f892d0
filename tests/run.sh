#!/usr/bin/env bash
# Builds the program and its tests, then runs the tests under Xvfb with a fresh data folder.
set -eu
cd "$(dirname "$0")/.."
dotnet build tests/HurricaneView.Tests.csproj -c Release
export XDG_DATA_HOME="$(mktemp -d)" MONO_IOMAP=all
xvfb-run -a mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
    tests/bin/Release/net48/HurricaneView.Tests.dll -noshadow
