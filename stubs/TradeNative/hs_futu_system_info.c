/* Stand-in for HsFutuSystemInfo.dll (the Hundsun terminal-information library):
 * hundsun_encrypt encrypts the session id with the auth code (hex of the bytes xor-ed with the
 * code; refused, -1, without an auth code), hundsun_getsysteminfo writes a terminal description
 * and its integrity string with their lengths. */
#include <stdio.h>
#include <string.h>
#include <unistd.h>

int hundsun_encrypt(const char *txt, int txtLength, char *outTxt, int *outTxtLength, const char *authCode)
{
    if (!txt || !outTxt || !outTxtLength || !authCode || !*authCode || txtLength < 0)
        return -1;
    int codeLen = (int)strlen(authCode);
    if (txtLength * 2 + 1 > *outTxtLength)
        return -2;
    for (int i = 0; i < txtLength; i++)
        sprintf(outTxt + i * 2, "%02X", (unsigned char)(txt[i] ^ authCode[i % codeLen]));
    outTxt[txtLength * 2] = 0;
    *outTxtLength = txtLength * 2;
    return 0;
}

int hundsun_getsysteminfo(char *sysInfo, int *sysInfoLen, char *integrity, int *integrityLen)
{
    char host[64] = "";
    if (!sysInfo || !sysInfoLen || !integrity || !integrityLen)
        return -1;
    gethostname(host, sizeof host - 1);
    *sysInfoLen = snprintf(sysInfo, 512, "OS=Linux;HOST=%s;COLLECTOR=stand-in", host);
    *integrityLen = snprintf(integrity, 256, "%s", "0");
    return 0;
}
