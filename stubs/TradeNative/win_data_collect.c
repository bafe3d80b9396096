/* Stand-in for WinDataCollect.dll (the CTP terminal-information collector): its one export,
 * int CTP_GetSystemInfo(char *buf, int &len). The DLL exports it under the decorated name
 * "?CTP_GetSystemInfo@@YAHPADAAH@Z", which an ELF symbol cannot carry ("@@" marks a symbol
 * version), so it is exported as CTP_GetSystemInfo and Flight.TradeCore.dll.config maps the
 * decorated entry to it for Mono. It writes a short terminal description into the caller's
 * buffer and its length into len. */
#include <stdio.h>
#include <string.h>
#include <unistd.h>

int CTP_GetSystemInfo(char *buf, int *len)
{
    char host[64] = "";
    char info[256];
    if (!buf || !len || *len <= 0)
        return -1;
    gethostname(host, sizeof host - 1);
    int n = snprintf(info, sizeof info, "OS=Linux;HOST=%s;COLLECTOR=stand-in", host);
    if (n >= *len)
        n = *len - 1;
    memcpy(buf, info, n);
    *len = n;
    return 0;
}
