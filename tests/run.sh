#!/bin/bash
# Builds the plug-in, the example host and the tests, then runs the tests under Mono and Xvfb with
# a fresh registry. The tests prepare the core's ldmain share as /<host name>/ldmain, so run as root.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build tests/Tests.csproj
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
export MONO_IOMAP=all MONO_REGISTRY_PATH=$(mktemp -d)
xvfb-run -a mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
	tests/bin/Debug/net48/Tests.dll -parallel none
