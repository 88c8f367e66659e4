#!/usr/bin/env bash
# Runs the xunit tests under Mono; the last line is "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")"
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
mono "$runner" tests/SOLRANEX.Tests/bin/Release/net48/SOLRANEX.Tests.dll -nologo -xml /tmp/solranex-tests.xml
status=$?
python3 - <<'PY'
import xml.etree.ElementTree as ET
a = ET.parse('/tmp/solranex-tests.xml').getroot().find('assembly')
print(f"{a.get('passed')} passed, {int(a.get('failed')) + int(a.get('errors') or 0)} failed")
PY
exit $status
