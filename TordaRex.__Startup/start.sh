#!/usr/bin/env bash
# Starts the launcher under Xvfb with the HKLM ElriNia values of a try, kept in out/launcher.
# Usage: TordaRex.__Startup/start.sh SERVER HOTSPOT TICKETSTATION CONFIGD [ARG]
#   the first three are the installed flags (1 or 0), CONFIGD is 1, 0 (no Configd) or none (no
#   manager config); ARG is the launcher's numeric start argument. Each program it starts is a
#   small script at its real path that notes in out/launcher/ran.log that it ran.
set -e
cd "$(dirname "$0")/.."
out=$PWD/out/launcher
rm -rf "$out/registry"; mkdir -p "$out/registry/LocalMachine/software/dralevio/elrinia" "$out/server/config" "$out/hotspot/Config" "$out/ticket"
for p in server/ElriNiaManager.exe hotspot/Config/ElriNiaClientConfig.exe ticket/Configure.exe; do
  printf '#!/bin/sh\necho "$0 ran" >> %s/ran.log\n' "$out" > "$out/$p"; chmod +x "$out/$p"
done
case "${4:-1}" in
  none) rm -f "$out/server/config/ElriNiaManager.config" ;;
  *) c=""; [ "${4:-1}" = 1 ] && c="<Configd>1</Configd>"
     echo "<elriniamanager-configuration xmlns=\"urn:schemas-sitekiosk-com:elriniaconfig\"><custom>$c</custom></elriniamanager-configuration>" > "$out/server/config/ElriNiaManager.config" ;;
esac
cat > "$out/registry/LocalMachine/software/dralevio/elrinia/values.xml" <<XML
<values>
<value name="ServerInstalled" type="int">${1:-1}</value>
<value name="LorsaTroInstalled" type="int">${2:-1}</value>
<value name="TicketStationInstalled" type="int">${3:-1}</value>
<value name="ServerInstallDir" type="string">$out/server/</value>
<value name="LorsaTroInstallDir" type="string">$out/hotspot/</value>
<value name="TicketStationInstallDir" type="string">$out/ticket/</value>
</values>
XML
export DISPLAY=${DISPLAY:-:99} MONO_IOMAP=all MONO_REGISTRY_PATH=$out/registry
pgrep -f "Xvfb $DISPLAY" >/dev/null || { rm -f "/tmp/.X${DISPLAY#:}-lock" "/tmp/.X11-unix/X${DISPLAY#:}"; Xvfb "$DISPLAY" -screen 0 1024x768x24 >/dev/null 2>&1 & sleep 1; }
exec mono TordaRex.__Startup/bin/Debug/net48/TordaRex.__Startup.exe ${5:+"$5"}
