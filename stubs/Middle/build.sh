#!/usr/bin/env bash
# Builds the Middle.dll stand-in as stubs/Middle/bin/libMiddle.so; CSharpAdaptor's build copies it
# beside CSharpAdaptor.dll. Run it before `dotnet build`.
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p bin
gcc -shared -fPIC -O2 -o bin/libMiddle.so Middle.c
