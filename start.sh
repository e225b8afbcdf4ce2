#!/usr/bin/env bash
# Starts one window on the stand-ins of stubs/: "bash start.sh" opens v3.22 (Form2),
# "bash start.sh Form1" opens v2.20 (Form1). The run folder is run/Form2 or run/Form1; the board
# stand-in listens on 127.0.0.1:41825 while the window is open and keeps its flash in flash.hex there.
set -e
cd "$(dirname "$0")"
window=${1:-Form2}
run=run/$window
dotnet build Firmware_Update_Tool.csproj -nologo -v q -clp:ErrorsOnly
python3 stubs/layout.py "$run" "$window"
cp bin/Debug/net48/*.exe bin/Debug/net48/*.dll "$run"/
python3 stubs/board.py 127.0.0.1 41825 "$run/flash.hex" &
board=$!
trap 'kill $board' EXIT
cd "$run"
MONO_REGISTRY_PATH="$PWD/registry" PATH="$PWD/path:$PATH" mono Firmware_Update_Tool.exe "$window"
