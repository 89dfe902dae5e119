#!/bin/bash
# Starts the app on the phone stand-in with the vendor's servers: builds the Device and Server programs, starts the
# server stand-in in the background (its CA and data under a temp folder, or under SMARTSMS_SERVER_DATA when set),
# exports the proxy and CA settings, then runs the Device program with the arguments given (options and commands).
set -e
cd "$(dirname "$0")"
dotnet build stubs/Device/Device.csproj -v q -nologo >/dev/null
dotnet build stubs/Server/Server.csproj -v q -nologo >/dev/null
DATA="${SMARTSMS_SERVER_DATA:-$(mktemp -d)/server}"
PORT="${SMARTSMS_SERVER_PORT:-$(python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])' 2>/dev/null || echo 8877)}"
mkdir -p "$DATA"
dotnet stubs/Server/bin/Debug/net10.0/Server.dll --port "$PORT" --data "$DATA" --ca "$DATA/ca" --quiet >"$DATA/server.out" 2>&1 &
SERVER=$!
trap 'kill $SERVER 2>/dev/null' EXIT
until grep -q '^CA ' "$DATA/server.out" 2>/dev/null; do
  kill -0 $SERVER 2>/dev/null || { cat "$DATA/server.out" >&2; exit 1; }
  sleep 0.2
done
echo "Server: http://127.0.0.1:$PORT, data $DATA (back office: http://127.0.0.1:$PORT/__admin/)"
export SSL_CERT_FILE="$DATA/ca/ca.pem"
export HTTP_PROXY="http://127.0.0.1:$PORT" HTTPS_PROXY="http://127.0.0.1:$PORT"
export http_proxy="$HTTP_PROXY" https_proxy="$HTTPS_PROXY"
unset NO_PROXY no_proxy
dotnet run --no-build --project stubs/Device -- "$@"
