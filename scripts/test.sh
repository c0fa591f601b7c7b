#!/usr/bin/env bash
# Builds the four parts and the stand-ins, starts MariaDB with the test schema, then runs every
# test under Mono.
set -euo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
command -v mono >/dev/null || { apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete >/dev/null; }
trap 'bash scripts/services.sh stop' EXIT
bash scripts/services.sh start tests/TorleVio.Tests/sql/pruebas.sql 003_TorleVioComponentSecurity/sql/Seguridad.sql
dotnet test TorleVio.slnx
