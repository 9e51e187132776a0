#!/usr/bin/env bash
# Builds the program, the converter and the tests, then runs the tests under Mono and Xvfb.
set -euo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
dotnet build tests/SelbeNo.Tests.csproj -nologo -v q
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
xvfb-run -a mono "$runner" tests/bin/SelbeNo.Tests.dll -noshadow -parallel none "$@"
