#!/usr/bin/env bash
# Builds the GMS SDK stand-in (gms_sdk.c) into bin/libGMSClientSDK.so, which the
# Privotec.WelnoLio project copies beside its output.
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p bin
gcc -shared -fPIC -O2 -Wall -o bin/libGMSClientSDK.so gms_sdk.c
