#!/usr/bin/env bash
# Installs what is missing, builds every part into out/ (laid out like the device) and runs all the tests.
# ./build.sh --no-test builds only.
set -euo pipefail
cd "$(dirname "$0")"

missing=""
command -v mono >/dev/null || missing="$missing mono-devel"
[ -e /usr/lib/libgdiplus.so ] || [ -e /usr/lib/libgdiplus.so.0 ] || ls /usr/lib/*/libgdiplus.so* >/dev/null 2>&1 || missing="$missing libgdiplus"
command -v xvfb-run >/dev/null || missing="$missing xvfb"
command -v xauth >/dev/null || missing="$missing xauth"
command -v gcc >/dev/null || missing="$missing gcc libc6-dev"
if [ -n "$missing" ]; then
  apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y --no-install-recommends $missing
fi

dotnet build tests/Suite.Tests.csproj -nologo -v quiet

# Native stand-ins for the device (stubs/), built beside the programs that load them.
native() { for dir in "${@:2}"; do mkdir -p "out/$dir"; gcc -shared -fPIC -O2 -o "out/$dir/lib$1.so" "stubs/$1.c"; done; }
native coredll GSlide Notepad tests
native aygshell Notepad tests
native nativepoom GSlidePOOM tests

[ "${1:-}" = "--no-test" ] && exit 0
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
MONO_IOMAP=all xvfb-run -a -s "-screen 0 480x640x24" mono "$runner" out/tests/Suite.Tests.dll -noshadow
