#!/usr/bin/env bash
# Runs CMD ARGS... with the stand-in exchange (stubs/ExchangeStub, built first) up: HTTPS_PROXY and
# SSL_CERT_FILE point the process at it. Stops it afterwards and exits with CMD's code.
here=$(cd "$(dirname "$0")" && pwd)
dir=$(mktemp -d)
dotnet "$here/ExchangeStub/bin/Debug/net10.0/ExchangeStub.dll" "$dir/ca.pem" >"$dir/log" 2>&1 &
stub=$!
for _ in $(seq 1 300); do
  [ -s "$dir/ca.pem" ] && break
  kill -0 "$stub" 2>/dev/null || { cat "$dir/log" >&2; rm -rf "$dir"; exit 1; }
  sleep 0.1
done
[ -s "$dir/ca.pem" ] || { echo "the stand-in exchange did not start" >&2; kill "$stub"; rm -rf "$dir"; exit 1; }
HTTPS_PROXY="http://127.0.0.1:$(cat "$dir/ca.pem.port")" SSL_CERT_FILE="$dir/ca.pem" "$@"
rc=$?
kill "$stub" 2>/dev/null
wait "$stub" 2>/dev/null
rm -rf "$dir"
exit $rc
