#!/usr/bin/env bash
# Runs the MSI library's example under Xvfb (its labels and progress bar are window controls), with
# HKLM in out/msi-registry through MONO_REGISTRY_PATH. Usage: MSI/example/run.sh [dialogs]
set -e
cd "$(dirname "$0")/../.."
export DISPLAY=${DISPLAY:-:99} MONO_IOMAP=all MONO_REGISTRY_PATH=$PWD/out/msi-registry
pgrep -f "Xvfb $DISPLAY" >/dev/null || { rm -f "/tmp/.X${DISPLAY#:}-lock" "/tmp/.X11-unix/X${DISPLAY#:}"; Xvfb "$DISPLAY" -screen 0 1024x768x24 >/dev/null 2>&1 & sleep 1; }
exec mono MSI/example/bin/Debug/net48/MSI.Example.exe "$@"
