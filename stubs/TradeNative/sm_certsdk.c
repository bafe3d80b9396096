/* Stand-in for the SM certificate SDKs smk_certsdk.dll, smi_certsdk.dll and sms_certsdk.dll
 * (one source, built under each name): SMCertSDK_Init, _New, _CertEnroll, _CertDelay,
 * _CertQuery, _CertRevoke, _ResetPin, _Free and _Clean over certificates kept in memory per
 * handle. A handle needs a user and a password; enrolling needs a 6-digit PIN and gives the
 * user a new current certificate valid for a year (at most 5 per user); delay extends the
 * current one by a year; revoke removes one by id; error codes are the SDK's
 * (0x0A000000 base, 0x0A0004xx certificate errors, 0x0A000200 empty parameter).
 * A certificate's CertInfo is '/'-separated with its start and end times where and as each SDK
 * writes them (build.sh defines SDK_SMI or SDK_SMS; smk without either). */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define ERR_PARAM 0x0A000200
#define ERR_NO_CERT 0x0A000403
#define ERR_TOO_MANY 0x0A000405
#define ERR_ACCOUNT 0x0A000407
#define ERR_PIN_FORMAT 0x0A000408
#define MAX_CERTS 5

typedef struct {
    const char *BrokerID, *BrokerName, *UserID, *Pin, *Password, *CertHost;
    int CertPort, CertSocket, TimeoutMs;
} SMCertUserConfig;

typedef struct {
    char CertID[50];
    char UserID[30];
    char DeviceID[100];
    char CertInfo[1024];
    int IsCurrent;
} SMCertInfo_s;

typedef struct {
    char user[30], pin[32], broker[32];
    int n, serial;
    time_t starts[MAX_CERTS], expires[MAX_CERTS];
    SMCertInfo_s certs[MAX_CERTS];
} handle;

static int inited;

static int pin_ok(const char *pin)
{
    if (!pin || strlen(pin) != 6) return 0;
    for (int i = 0; i < 6; i++) if (!isdigit((unsigned char)pin[i])) return 0;
    return 1;
}

static void describe(handle *h, int i)
{
    char from[40], to[40];
    struct tm tm;
#if defined(SDK_SMS)
    const char *format = "%a %b %d %H:%M:%S CST %Y", *layout = "CN=%s/O=%s/OU=futures/L=stand-in/ST=cert/%s/%s";
#elif defined(SDK_SMI)
    const char *format = "%Y-%m-%d %H:%M:%S CST", *layout = "CN=%s/O=%s/OU=futures/%s/%s";
#else
    const char *format = "%Y-%m-%d %H:%M:%S", *layout = "CN=%s/O=%s/%s/%s";
#endif
    localtime_r(&h->starts[i], &tm);
    strftime(from, sizeof from, format, &tm);
    localtime_r(&h->expires[i], &tm);
    strftime(to, sizeof to, format, &tm);
    snprintf(h->certs[i].CertInfo, sizeof h->certs[i].CertInfo, layout, h->user, h->broker, from, to);
}

int SMCertSDK_Init(const char *logFile) { inited = 1; return 0; }

int SMCertSDK_Clean(void) { inited = 0; return 0; }

int SMCertSDK_New(const SMCertUserConfig *cfg, void **out)
{
    if (!cfg || !out) return ERR_PARAM;
    *out = NULL;
    if (!inited) return 0x0A000001;
    if (!cfg->UserID || !*cfg->UserID || !cfg->Password || !*cfg->Password) return ERR_ACCOUNT;
    handle *h = calloc(1, sizeof *h);
    snprintf(h->user, sizeof h->user, "%s", cfg->UserID);
    snprintf(h->pin, sizeof h->pin, "%s", cfg->Pin ? cfg->Pin : "");
    snprintf(h->broker, sizeof h->broker, "%s", cfg->BrokerID ? cfg->BrokerID : "");
    *out = h;
    return 0;
}

int SMCertSDK_CertEnroll(void *p)
{
    handle *h = p;
    if (!h) return ERR_PARAM;
    if (!pin_ok(h->pin)) return ERR_PIN_FORMAT;
    if (h->n == MAX_CERTS) return ERR_TOO_MANY;
    for (int i = 0; i < h->n; i++) h->certs[i].IsCurrent = 0;
    SMCertInfo_s *c = &h->certs[h->n];
    memset(c, 0, sizeof *c);
    snprintf(c->CertID, sizeof c->CertID, "SM%s%03d", h->user, ++h->serial);
    snprintf(c->UserID, sizeof c->UserID, "%s", h->user);
    snprintf(c->DeviceID, sizeof c->DeviceID, "%s", "stand-in-device");
    c->IsCurrent = 1;
    h->starts[h->n] = time(NULL);
    h->expires[h->n] = h->starts[h->n] + 365L * 24 * 3600;
    describe(h, h->n);
    h->n++;
    return 0;
}

int SMCertSDK_CertDelay(void *p)
{
    handle *h = p;
    if (!h) return ERR_PARAM;
    for (int i = 0; i < h->n; i++)
        if (h->certs[i].IsCurrent) { h->expires[i] += 365L * 24 * 3600; describe(h, i); return 0; }
    return ERR_NO_CERT;
}

int SMCertSDK_CertQuery(void *p, SMCertInfo_s **certs, int *total)
{
    handle *h = p;
    if (!h || !certs || !total) return ERR_PARAM;
    *certs = h->certs;
    *total = h->n;
    return 0;
}

int SMCertSDK_CertRevoke(void *p, const char *certId)
{
    handle *h = p;
    if (!h || !certId) return ERR_PARAM;
    for (int i = 0; i < h->n; i++) {
        if (strcmp(h->certs[i].CertID, certId)) continue;
        int wasCurrent = h->certs[i].IsCurrent;
        memmove(&h->certs[i], &h->certs[i + 1], sizeof(SMCertInfo_s) * (h->n - i - 1));
        memmove(&h->starts[i], &h->starts[i + 1], sizeof(time_t) * (h->n - i - 1));
        memmove(&h->expires[i], &h->expires[i + 1], sizeof(time_t) * (h->n - i - 1));
        h->n--;
        if (wasCurrent && h->n > 0) h->certs[h->n - 1].IsCurrent = 1;
        return 0;
    }
    return ERR_NO_CERT;
}

int SMCertSDK_ResetPin(void *p, const char *newPin)
{
    handle *h = p;
    if (!h) return ERR_PARAM;
    if (!pin_ok(newPin)) return ERR_PIN_FORMAT;
    snprintf(h->pin, sizeof h->pin, "%s", newPin);
    return 0;
}

int SMCertSDK_Free(void *p) { free(p); return 0; }
