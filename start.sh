#!/usr/bin/env bash
# Starts the lab-system stand-in and the QC module on 127.0.0.1 (ports QC_PORT, GLAB_PORT).
set -e
cd "$(dirname "$0")"
QC_PORT=${QC_PORT:-5080}
GLAB_PORT=${GLAB_PORT:-5081}
dotnet build qc.slnx
(cd stubs/Glab && exec dotnet run --no-build --urls "http://127.0.0.1:$GLAB_PORT") &
trap 'kill $! 2>/dev/null' EXIT
cd src/gardenor/lims/qc/Web
dotnet run --no-build --urls "http://127.0.0.1:$QC_PORT" --Glab:BaseAddress="http://127.0.0.1:$GLAB_PORT/" "$@"
