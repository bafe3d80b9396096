#!/usr/bin/env bash
# Builds the native stand-ins that Flight.TradeCore's DllImports name into bin/:
# libWinDataCollect.so, libHsFutuSystemInfo.so, libdfitc_collect.so, libsmk_certsdk.so, libsmi_certsdk.so,
# libsms_certsdk.so and libConditionCppWrap.so. Flight.TradeCore's build copies them beside
# its output. Run it before `dotnet build`.
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p bin
gcc -shared -fPIC -O2 -Wall -o bin/libWinDataCollect.so win_data_collect.c
gcc -shared -fPIC -O2 -Wall -o bin/libHsFutuSystemInfo.so hs_futu_system_info.c
gcc -shared -fPIC -O2 -Wall -o bin/libdfitc_collect.so dfitc_collect.c
for sdk in smk smi sms; do
  gcc -shared -fPIC -O2 -Wall -Wno-restrict -DSDK_${sdk^^} -o "bin/lib${sdk}_certsdk.so" sm_certsdk.c
done
gcc -shared -fPIC -O2 -Wall -pthread -o bin/libConditionCppWrap.so condition_cpp_wrap.c
