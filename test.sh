#!/bin/sh
# Builds every project in All.sln, then runs the tests under Mono inside Xvfb.
# The runner's results go to tests/results.xml.
set -e
cd "$(dirname "$0")"
dotnet build All.sln
RUNNER="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
xvfb-run -a mono "$RUNNER" tests/EasyScript.Tests/bin/Debug/net48/EasyScript.Tests.dll tests/BibleReader.Tests/bin/Debug/net48/BibleReader.Tests.dll -parallel none -xml tests/results.xml
