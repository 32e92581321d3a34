#!/usr/bin/env bash
# Builds the example host and starts it under Mono with Xvfb (windows need a display) and MONO_IOMAP=all.
#   bash example/run.sh                      opens a copy of example/sample.pmp in a new temporary folder
#   bash example/run.sh <project file>       opens, checks and prepares generation, saves
#   bash example/run.sh <db type> <database or file> <host> <port> <user> <password> <project file>
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
dotnet build "$here/Host/Host.csproj" -nologo -v q
if [ $# -eq 0 ]; then
  work="$(mktemp -d)"
  cp "$here/sample.pmp" "$work/"
  set -- "$work/sample.pmp"
fi
MONO_IOMAP=all exec xvfb-run -a mono "$here/Host/bin/Debug/net48/Host.exe" "$@"
