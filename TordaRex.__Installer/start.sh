#!/usr/bin/env bash
# Starts the setup wizard under Xvfb with a registry of the try in out/wizard/registry (through
# MONO_REGISTRY_PATH) and the netsh stand-in on PATH (its log: out/wizard/netsh.log).
# Usage: TordaRex.__Installer/start.sh [key=value ...], e.g. startpage=1 ConfigOnly=1
set -e
cd "$(dirname "$0")/.."
out=$PWD/out/wizard
mkdir -p "$out/registry"
export DISPLAY=${DISPLAY:-:99} MONO_IOMAP=all MONO_REGISTRY_PATH=$out/registry NETSH_LOG=$out/netsh.log PATH=$PWD/stubs/netsh:$PATH
pgrep -f "Xvfb $DISPLAY" >/dev/null || { rm -f "/tmp/.X${DISPLAY#:}-lock" "/tmp/.X11-unix/X${DISPLAY#:}"; Xvfb "$DISPLAY" -screen 0 1024x768x24 >/dev/null 2>&1 & sleep 1; }
cd TordaRex.__Installer/bin/Debug/net48
exec mono TordaRex.__Installer.exe "$@"
