#!/usr/bin/env bash
# Builds the four parts and the stand-ins, then runs every test under Mono.
set -euo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
dotnet test TorleVio.slnx
