#!/usr/bin/env bash
# Builds every project and runs the tests under Mono; prints "N passed, N failed" last.
set -u
cd "$(dirname "$0")/.."
dotnet build Dchecker.sln -nologo -v q -clp:ErrorsOnly || exit 1
packages=$(dotnet nuget locals global-packages -l | sed 's/^[^:]*: *//')
runner="$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
out=$(mktemp)
MONO_IOMAP=all mono "$runner" tests/Dchecker.Tests/bin/Debug/net48/Dchecker.Tests.dll -noshadow -parallel none "$@" | tee "$out"
rc=${PIPESTATUS[0]}
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' "$out" |
  awk '{ p += $1 - $3 - $4; f += $2 + $3 } END { print p + 0 " passed, " f + 0 " failed" }'
rm -f "$out"
exit $rc
