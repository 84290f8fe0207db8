#!/usr/bin/env bash
# Stand-in for the host app that writes the updater's records and starts it.
# Usage: stubs/host/start.sh [--forced] [app]   (app defaults to HostDemo)
# Builds everything, then in a fresh work folder: two package scripts served by a package server
# on 127.0.0.1, the install-service stand-in, and a running app (a copy of /bin/sleep, alone in
# its killAppPath folder); writes the Display and Parameter records of <app> and starts
# `SharpUpgrade.exe <app>` with mono on $DISPLAY, or under xvfb-run when none is set. The packages
# and the relaunched app append "name args" lines to <work>/trace.
set -e
forced=false
if [ "$1" = "--forced" ]; then forced=true; shift; fi
app=${1:-HostDemo}
repo=$(cd "$(dirname "$0")/../.." && pwd)
dotnet build "$repo/tests/SharpUpgrade.Tests/SharpUpgrade.Tests.csproj" -c Release -nologo -v q >/dev/null
exe=$repo/src/bin/Release/net48/SharpUpgrade.exe
service=$repo/stubs/InstallService/bin/Release/net48/InstallService.exe
# Const.rootFolder under Mono: CommonApplicationData is /usr/share.
root=/usr/share/Syromex/ModuleUpgrade
work=$(mktemp -d /tmp/sharpupgrade-host.XXXXXX)
mkdir -p "$work/packages" "$work/app" "$root/$app"
rm -f "$root/port" "$root/$app/UpdateRecord"

for m in modA modB; do
	printf '#!/bin/sh\necho %s "$@" >> "%s/trace"\n' "$m" "$work" > "$work/packages/$m.sh"
done
printf '#!/bin/sh\necho app "$@" >> "%s/trace"\n' "$work" > "$work/launch.sh"
chmod +x "$work/launch.sh"

cleanup() {
	kill $http_pid $service_pid $app_pid 2>/dev/null || true
	rm -f "$root/port"
}
trap cleanup EXIT
trap 'exit 1' INT TERM

python3 -u -m http.server 0 --bind 127.0.0.1 --directory "$work/packages" > "$work/http.log" 2>&1 &
http_pid=$!
mono "$service" "$root/port" &
service_pid=$!
cp /bin/sleep "$work/app/sleep"
"$work/app/sleep" 600 &
app_pid=$!
for i in $(seq 100); do
	port=$(sed -n 's/.* port \([0-9]*\) .*/\1/p' "$work/http.log")
	[ -n "$port" ] && [ -s "$root/port" ] && break
	sleep 0.1
done

python3 - "$root/$app" "$work" "$port" "$app" "$forced" <<'EOF'
import hashlib, json, os, sys
records, work, port, app, forced = sys.argv[1:]
modules = {}
for m in ("modA", "modB"):
    body = open(os.path.join(work, "packages", m + ".sh"), "rb").read()
    modules[m] = {"module_id": m, "module_version_name": "2.0", "file_ext": "sh",
                  "download_site": "http://127.0.0.1:%s/%s.sh" % (port, m),
                  "file_size": str(len(body)), "file_md5": hashlib.md5(body).hexdigest(),
                  "module_whatsnew": m + " fixes", "release_date": "2026.12.01"}
display = {"hwnd": 0, "language": "en", "forced": forced == "true", "portPath": "/usr/share/Syromex/ModuleUpgrade/port",
           "appid": app, "launchAppPath": os.path.join(work, "launch.sh"), "launchArguments": "relaunched",
           "killAppPath": os.path.join(work, "app") + "/", "downloadTimeOutSec": 60, "bDebug": False,
           "failJmpUrl": "http://127.0.0.1:%s/" % port, "googleTrackingID": "UA-000000000-1"}
json.dump(modules, open(os.path.join(records, "Parameter"), "w"), indent=2)
json.dump(display, open(os.path.join(records, "Display"), "w"), indent=2)
EOF

echo "Starting the updater for $app (forced=$forced); killAppPath $work/app/"
if [ "$forced" = false ]; then echo "The normal update waits for Install, then OK; close its window to end."; fi
if [ -n "$DISPLAY" ]; then
	mono "$exe" "$app" || true
else
	xvfb-run -a mono "$exe" "$app" || true
fi

sleep 1
suffix=; [ "$forced" = true ] && suffix=_f
echo "Traces (packages installed, app relaunched): $work/trace"
cat "$work/trace" 2>/dev/null || echo "(none)"
echo "UpdateRecord: $root/$app/UpdateRecord"
echo "Install service log: $root/InstallService.log"
echo "Updater log: $root\\Log/SharpUpgrade_$app$suffix.log"
