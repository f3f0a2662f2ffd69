#!/usr/bin/env bash
# Builds everything in the build and runs all tests.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Obvolix.slnx
dotnet test Obvolix.slnx --no-build
# OBVOLIX (net48 Windows Forms): its tests run under Mono in a virtual X display, registry in a temp folder.
runner="$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
tests="$PWD/tests/TradeReader.Tests/bin/Debug/net48/TradeReader.Tests.dll"
(cd "$(mktemp -d)" && MONO_IOMAP=all MONO_REGISTRY_PATH="$PWD/registry" xvfb-run -a mono "$runner" "$tests")
