#!/usr/bin/env bash
# Builds the updater, the stand-ins and the tests, then runs the tests under Mono and Xvfb.
# -noreset: Xvfb resets when its last client leaves and refuses connections meanwhile.
set -o pipefail
cd "$(dirname "$0")"
dotnet build tests/SharpUpgrade.Tests/SharpUpgrade.Tests.csproj -c Release -nologo -v q || exit 1
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
out=$(mktemp)
xvfb-run -a -s "-screen 0 1280x1024x24 -noreset" mono "$runner" tests/SharpUpgrade.Tests/bin/Release/net48/SharpUpgrade.Tests.dll -noappdomain -parallel none "$@" | tee "$out"
rc=$?
awk '/Total: [0-9]+/ { gsub(",", ""); for (i = 1; i <= NF; i++) { if ($i == "Total:") t = $(i+1); if ($i == "Failed:") f = $(i+1); if ($i == "Errors:") e = $(i+1) } }
     END { if (t == "") exit 1; print (t - f - e) " passed, " (f + e) " failed" }' "$out" || rc=1
rm -f "$out"
exit $rc
