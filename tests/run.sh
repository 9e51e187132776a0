#!/usr/bin/env bash
# Builds the program, the converter and the tests, then runs the tests under Mono and Xvfb.
set -euo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
export ALSA_CONFIG_PATH="$PWD/tests/asound.conf"
dotnet build tests/SelbeNo.Tests.csproj -nologo -v q
dotnet build stubs/ErpStandIn.csproj -nologo -v q
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
# A window manager in the X session, so that forms are activated (Mono raises Activated only then).
xvfb-run -a bash -c 'openbox >/dev/null 2>&1 & sleep 1; exec mono "$@"' - "$runner" tests/bin/SelbeNo.Tests.dll -noshadow -parallel none "$@"
