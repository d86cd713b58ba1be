#!/usr/bin/env bash
# Builds everything, starts the site over a fresh database (./run.sh), runs every test under Mono,
# stops the site and prints "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")"
./run.sh || exit 1
trap './run.sh stop' EXIT
runner=${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe
mono "$runner" tests/bin/ERPOMS.Tests.dll -parallel none -noshadow | tee run/tests.log
rc=${PIPESTATUS[0]}
summary=$(grep -E "Total: [0-9]+" run/tests.log | tail -n 1)
total=$(echo "$summary" | sed -E 's/.*Total: ([0-9]+).*/\1/')
failed=$(echo "$summary" | sed -E 's/.*Failed: ([0-9]+).*/\1/')
errors=$(echo "$summary" | sed -E 's/.*Errors: ([0-9]+).*/\1/')
skipped=$(echo "$summary" | sed -E 's/.*Skipped: ([0-9]+).*/\1/')
echo "$((total - failed - skipped)) passed, $((failed + errors)) failed"
exit $rc
