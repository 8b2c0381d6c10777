#!/usr/bin/env bash
# テストをビルドし、Mono上のxunit.runner.consoleでXvfbの中で実行します
set -euo pipefail
cd "$(dirname "$0")/.."

dotnet build tests/WebTesterPlaywright.Tests/WebTesterPlaywright.Tests.csproj
out=tests/WebTesterPlaywright.Tests/bin/Debug/net48
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
export MONO_IOMAP=all
status=0
xvfb-run -a -s "-screen 0 1920x1080x24" mono "$runner" "$out/WebTesterPlaywright.Tests.dll" -noshadow -parallel none -xml "$out/results.xml" "$@" || status=$?
# どのランナーでも読める締めの一行
python3 - "$out/results.xml" <<'PY'
import sys, xml.etree.ElementTree as ET
a = ET.parse(sys.argv[1]).getroot().find("assembly")
print(f"{int(a.get('passed'))} passed, {int(a.get('failed')) + int(a.get('errors', 0))} failed, {int(a.get('skipped'))} skipped")
PY
exit $status
