#!/usr/bin/env bash
# Builds the FIX API stand-in (fix_api.c) into bin/libFixApi.so, which Flight.TradeCore's build
# copies beside its output; FixDLLImport's "FixApi.dll" resolves to it under Mono.
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p bin
gcc -shared -fPIC -O2 -Wall -pthread -o bin/libFixApi.so fix_api.c
