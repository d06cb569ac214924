#!/usr/bin/env bash
# Runs WebExpress serving the portal (out/site), with the data a run needs in out/portal:
# HKLM\SOFTWARE\DRALEVIO\ElriNia\LorsaTroInstallDir (through MONO_REGISTRY_PATH), the portal's
# config file under that folder, and the netsh stand-in on PATH (its log: out/portal/netsh.log).
# Usage: Dralevio.WebExpress.Svc/start.sh /console | service | /install [...] | /uninstall
set -e
cd "$(dirname "$0")/.."
out=$PWD/out/portal
mkdir -p "$out/registry/LocalMachine/software/dralevio/elrinia" "$out/install/Config/Config"
cat > "$out/registry/LocalMachine/software/dralevio/elrinia/values.xml" <<XML
<values>
<value name="LorsaTroInstallDir" type="string">$out/install</value>
</values>
XML
config=$out/install/Config/Config/WelbeViaClientComConfig.config
[ -f "$config" ] || cat > "$config" <<XML
<c:WelbeViaClientConfig-configuration xmlns:c="urn:schemas-sitekiosk-com:elriniaconfig">
  <c:custom>
    <title>WLAN Hotspot</title>
    <CompanyLogo>wlan_logo_gfx.gif</CompanyLogo>
    <showtermsofuse>-1</showtermsofuse>
    <clienttimeout>900</clienttimeout>
    <CurrencySign>EUR</CurrencySign>
  </c:custom>
</c:WelbeViaClientConfig-configuration>
XML
export MONO_IOMAP=all MONO_REGISTRY_PATH=$out/registry NETSH_LOG=$out/netsh.log PATH=$PWD/stubs/netsh:$PATH
cd Dralevio.WebExpress.Svc/bin/Debug/net48
if [ "$1" = service ]; then
  rm -f "$out/webexpress.lock"
  exec mono-service --no-daemon -l:"$out/webexpress.lock" Dralevio.WebExpress.Svc.exe
fi
exec mono Dralevio.WebExpress.Svc.exe "$@"
