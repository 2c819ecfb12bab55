#!/usr/bin/env bash
# Builds everything in Brimerel.sln and runs the tests under Mono.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Brimerel.sln -nologo -v q
# The report-variable tests create Windows Forms controls: without a display they run under Xvfb.
run=(mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.x86.exe" tests/bin/Debug/Brimerel.Tests.dll -noshadow)
if [ -z "${DISPLAY:-}" ]; then run=(xvfb-run -a "${run[@]}"); fi
"${run[@]}"
