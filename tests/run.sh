#!/usr/bin/env bash
# Builds getEvritraToken and the LYSDK2 stand-in, then runs the jobs under Mono as a user would,
# each test in a fresh session. Ends with "N passed, N failed", and fails when a test did.
set -u
cd "$(dirname "$0")/.."
bin=src/getEvritraToken/bin/Release/net48
dotnet build src/getEvritraToken -c Release -nologo -v q || exit 1
gcc -shared -fPIC -o $bin/libLYSDK2.so stubs/LYSDK2.c || exit 1
root=$(mktemp -d)
trap 'rm -rf "$root"' EXIT
passed=0 failed=0

# a new folder for evritra.json and a new SDK session
fresh() {
    tmp=$(mktemp -d -p "$root")
    export XDG_DATA_HOME=$tmp/data LYSDK2_SESSION=$tmp/session
    result="$tmp/data\\gt4t.net\\User Data\\Default\\evritra.json"
}
run() { timeout 60 xvfb-run -a mono "${exe:-$bin/getEvritraToken.exe}" "$@"; }
# evritra.json as status|loginStatus|token|message
written() {
    python3 -c 'import json, sys; o = json.load(open(sys.argv[1]))
print(o["status"], o["loginStatus"], o["token"], o["message"], sep="|")' "$result"
}
signedIn() { written | sed 's/^OK|True|[^|]\+|OK$/signed in/'; }
expect() {
    if [ "$2" = "$3" ]; then passed=$((passed + 1)); else failed=$((failed + 1)); echo "FAIL $1: got [$2], want [$3]"; fi
}

fresh
expect "checkLogin signed out prints" "$(run checkLogin | grep 'Login status')" "Login status: False"
expect "checkLogin signed out writes" "$(written)" "OK|False||OK"

fresh
run login
expect "login signs in" "$(signedIn)" "signed in"
token=$(written | cut -d'|' -f3)
expect "checkLogin after login prints the token" "$(run checkLogin | grep Token)" "Token: $token"
expect "checkLogin after login writes the token" "$(written)" "OK|True|$token|OK"

fresh
run >/dev/null
expect "no argument signed out signs in" "$(signedIn)" "signed in"
token=$(written | cut -d'|' -f3)
run >/dev/null
expect "no argument signed in keeps the session" "$(written)" "OK|True|$token|OK"

fresh
run login
run logout >/dev/null
expect "logout deletes evritra.json" "$(test -e "$result" && echo kept || echo deleted)" "deleted"
run checkLogin >/dev/null
expect "checkLogin after logout" "$(written)" "OK|False||OK"

fresh
printf '"' >"$LYSDK2_SESSION"
run checkLogin >/dev/null
expect "checkLogin on an answer that is not JSON" "$(written | cut -d'|' -f1,2)" "Error|False"

fresh
mkdir "$tmp/bin" && cp $bin/getEvritraToken.exe $bin/Newtonsoft.Json.dll "$tmp/bin"
exe=$tmp/bin/getEvritraToken.exe run checkLogin >/dev/null
expect "without LYSDK2 Init fails" "$(written | cut -d'|' -f1,4)" "Error|Initialization failed"

echo "$passed passed, $failed failed"
[ "$failed" = 0 ]
