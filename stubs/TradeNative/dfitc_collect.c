/* Stand-in for libdfitc_collect.dll (the XOne terminal-information collector): its one export,
 * int Dfitc_GetSystemInfo(unsigned char *buf, int *len, int key). It writes a short terminal
 * description into the caller's buffer and its length into len. */
#include <stdio.h>
#include <string.h>
#include <unistd.h>

int Dfitc_GetSystemInfo(unsigned char *buf, int *len, int key)
{
    char host[64] = "";
    char info[256];
    (void)key;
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
