#!/bin/bash
# Builds everything, then runs all tests with the app's web calls going to the server stand-in (stubs/Server): its CA
# is made first, and the proxy and CA settings are exported before the test process starts (SSL_CERT_FILE is read at
# start). Tests that need the server start it in-process on SMARTSMS_SERVER_PORT with the CA in SMARTSMS_SERVER_CA.
# Arguments go to `dotnet test` (e.g. --filter FullyQualifiedName~WebTests).
set -e
cd "$(dirname "$0")"
dotnet build tests/SmartSms.Tests.csproj -v q -nologo
SERVER_DIR="$(mktemp -d)"
trap 'rm -rf "$SERVER_DIR"' EXIT
export SMARTSMS_SERVER_CA="$SERVER_DIR/ca"
dotnet run --no-build --project stubs/Server -- --make-ca --ca "$SMARTSMS_SERVER_CA" >/dev/null
export SSL_CERT_FILE="$SMARTSMS_SERVER_CA/ca.pem"
export SMARTSMS_SERVER_PORT="$(python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])' 2>/dev/null || echo 8877)"
export HTTP_PROXY="http://127.0.0.1:$SMARTSMS_SERVER_PORT" HTTPS_PROXY="http://127.0.0.1:$SMARTSMS_SERVER_PORT"
export http_proxy="$HTTP_PROXY" https_proxy="$HTTPS_PROXY"
unset NO_PROXY no_proxy
dotnet test tests/SmartSms.Tests.csproj --no-build "$@"
