#!/usr/bin/env bash
# Builds everything in the build and runs all tests.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Obvolix.slnx
dotnet test Obvolix.slnx --no-build
