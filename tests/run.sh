#!/usr/bin/env bash
# Builds every part and runs all tests under Mono (WinForms under Xvfb); ends with one line "N passed, N failed".
set -u
cd "$(dirname "$0")/.."
export MONO_IOMAP=all NORSAVAN_DISCOVERY_TARGET=127.0.0.1
export XDG_CONFIG_HOME=$(mktemp -d)  # the client's app data folder: never the real one
dotnet build norsaVan.slnx -nologo -v q -clp:ErrorsOnly || exit 1
dotnet build tests/norsaVan.Tests.csproj -nologo -v q -clp:ErrorsOnly || exit 1
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe)
out=tests/bin/Debug/results.xml
rm -f "$out"
# Mono opens the modem stand-in's pseudo-terminal only with the pty library (stubs/ptyserial)
gcc -shared -fPIC -o tests/bin/Debug/libptyserial.so stubs/ptyserial/ptyserial.c -ldl || exit 1
# the results file decides: Mono may hang at exit after the last test, so the runner has a time limit
# HOME for the run too: Mono keeps its file dialog's last folder under ~/.mono, and a folder gone since hangs the dialog
HOME=$XDG_CONFIG_HOME LD_PRELOAD=$PWD/tests/bin/Debug/libptyserial.so timeout -k 10 1800 xvfb-run -a mono "$runner" tests/bin/Debug/norsaVan.Tests.dll -noshadow -xml "$out"
[ -f "$out" ] || { echo "0 passed, 1 failed"; exit 1; }
python3 - "$out" <<'PY'
import sys, xml.etree.ElementTree as ET
t = p = f = 0
for a in ET.parse(sys.argv[1]).getroot().iter("assembly"):
    p += int(a.get("passed", 0)); f += int(a.get("failed", 0)) + int(a.get("errors", 0))
print(f"{p} passed, {f} failed")
sys.exit(1 if f or not p else 0)
PY
