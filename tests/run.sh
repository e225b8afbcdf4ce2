#!/usr/bin/env bash
# Builds the program and its tests, lays out the test run folder run/test from stubs/ and runs
# every test under Xvfb in it (/tmp/fwtool/test). Closes with the line "N passed, N failed, N skipped".
set -e
cd "$(dirname "$0")/.."
dotnet build tests/Tests.csproj -nologo -v q -clp:ErrorsOnly
# Outside the clone: Browse looks for "ed" and "ry" in the whole path of the chosen file.
run=/tmp/fwtool/test
export FW_STUBS="$PWD/stubs"
rm -rf "$run"
mkdir -p "$run"
cp "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48/* "$run"/
cp tests/bin/Debug/net48/* "$run"/
python3 stubs/layout.py "$run" Form2
cd "$run"
set +e
MONO_REGISTRY_PATH="$PWD/registry" PATH="$PWD/path:$PATH" xvfb-run -a -s "-screen 0 1024x768x24" \
    mono xunit.console.exe Tests.dll -noshadow -parallel none "$@" | tee xunit.log
status=${PIPESTATUS[0]}
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' xunit.log |
    { read -r total errors failed skipped && echo "$((total - errors - failed - skipped)) passed, $((failed + errors)) failed, $skipped skipped"; }
exit "$status"
