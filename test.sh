#!/usr/bin/env bash
# Builds the WebJob, starts Azurite and the key vault stand-in, runs the tests and stops both.
set -euo pipefail
cd "$(dirname "$0")"
npm ci --no-audit --no-fund --loglevel=error
dotnet build stubs/KeyVault
dotnet build tests
work=$(mktemp -d)
node_modules/.bin/azurite-queue --queueHost 127.0.0.1 --location "$work" --disableTelemetry > "$work/azurite.log" 2>&1 &
azurite=$!
dotnet stubs/KeyVault/bin/Debug/net10.0/KeyVault.dll stubs/KeyVault/secrets.json --urls http://127.0.0.1:5087 > "$work/keyvault.log" 2>&1 &
keyvault=$!
trap 'kill $azurite $keyvault; wait; rm -rf "$work"' EXIT
until curl -s http://127.0.0.1:10001 > /dev/null && curl -s http://127.0.0.1:5087 > /dev/null; do sleep 0.5; done
KEY_VAULT_URL=http://127.0.0.1:5087 dotnet test tests --no-build
