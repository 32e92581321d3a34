#!/usr/bin/env bash
# Builds the library and its tests, then runs the tests under Mono with Xvfb (windows need a display)
# and MONO_IOMAP=all (the code's backslash paths resolve under it).
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build tests/AGP.Tests.csproj -nologo -v q
runner="$(find "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472" -name xunit.console.exe | head -1)"
# the tests get a home of their own: Mono keeps the registry (HKCU) there, and AGP its app data and projects
testhome="$(mktemp -d)"
set +e
HOME="$testhome" MONO_IOMAP=all timeout 2400 xvfb-run -a mono "$runner" tests/bin/Debug/net48/AGP.Tests.dll -noshadow -parallel none "$@" | tee "$testhome/tests.log"
rc=${PIPESTATUS[0]}
set -e
# the plain closing line: "N passed, N failed"
awk '/Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+, Skipped: [0-9]+/ { gsub(",", ""); for (i = 1; i <= NF; i++) v[$i] = $(i+1); p = v["Total:"] - v["Failed:"] - v["Skipped:"] - v["Errors:"]; f = v["Failed:"] + v["Errors:"]; s = v["Skipped:"] } END { if (p != "") print p " passed, " f " failed, " s " skipped" }' "$testhome/tests.log"
exit $rc
