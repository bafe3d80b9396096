/* Stand-in for ConditionCppWrap.dll, the simulation counter's client library behind
 * Flight.TradeCore's SimTradeImport: every export it declares, keyed by api id as there.
 *
 * Simulation trading is licensed: SetSoftwareLicense_C checks the licence and always refuses
 * it, so after Init_C (which raises the front-connected callback) the counter answers each
 * login (Login_C, function 3; LoginAccount_C, function 4) with code 1001 and the refusal, and
 * no investor key is ever handed out. Every request that needs one (queries, orders, cancels,
 * transfers, settlement) is refused at once with -1. Callbacks (SubRspMethod type 1
 * front connected, 2 front disconnected, 3 response) are raised from a thread of this library. */
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

typedef void (*connected_fn)(void);
typedef void (*disconnected_fn)(int code, const char *msg);
typedef void (*rsp_fn)(int funcID, int code, const char *msg, const char *result, int requestID, int isLast);

typedef struct {
    char id[64], front[256];
    int used, licensed;
    connected_fn connected;
    disconnected_fn disconnected;
    rsp_fn rsp;
} api;

typedef struct { api *a; int kind, func, requestId; } job;

#define LICENCE_REFUSED 1001
static const char *refused = "软件许可校验未通过，模拟交易不可用";

static pthread_mutex_t mu = PTHREAD_MUTEX_INITIALIZER;
static api apis[32];

static api *find(const char *id, int create)
{
    api *freeSlot = NULL;
    pthread_mutex_lock(&mu);
    for (int i = 0; i < 32; i++) {
        if (apis[i].used && id && !strcmp(apis[i].id, id)) { pthread_mutex_unlock(&mu); return &apis[i]; }
        if (!apis[i].used && !freeSlot) freeSlot = &apis[i];
    }
    if (create && freeSlot && id) {
        memset(freeSlot, 0, sizeof *freeSlot);
        freeSlot->used = 1;
        strncpy(freeSlot->id, id, sizeof freeSlot->id - 1);
    }
    pthread_mutex_unlock(&mu);
    return create ? freeSlot : NULL;
}

static void *run_job(void *p)
{
    job j = *(job *)p;
    free(p);
    usleep(20000);
    if (j.kind == 1 && j.a->connected) j.a->connected();
    if (j.kind == 3 && j.a->rsp) j.a->rsp(j.func, LICENCE_REFUSED, refused, "", j.requestId, 1);
    return NULL;
}

static void later(api *a, int kind, int func, int requestId)
{
    pthread_t t;
    job *j = malloc(sizeof *j);
    *j = (job){a, kind, func, requestId};
    pthread_create(&t, NULL, run_job, j);
    pthread_detach(t);
}

void CreateApi_C(const char *apiID, const char *logPath, int isWriteLog) { find(apiID, 1); }
void SetReconnect_C(const char *apiID, int needReconnect) {}

/* The licence check: no licence is accepted. */
void SetSoftwareLicense_C(const char *apiID, const char *license)
{
    api *a = find(apiID, 0);
    if (a) a->licensed = 0;
}

void SetHeartBeatInterval_C(const char *apiID, int seconds) {}

void RegisterFront_C(const char *apiID, const char *address)
{
    api *a = find(apiID, 0);
    if (a && address) strncpy(a->front, address, sizeof a->front - 1);
}

void SubRspMethod(const char *apiID, void *fn, int type)
{
    api *a = find(apiID, 0);
    if (!a) return;
    if (type == 1) a->connected = (connected_fn)fn;
    if (type == 2) a->disconnected = (disconnected_fn)fn;
    if (type == 3) a->rsp = (rsp_fn)fn;
}

void Init_C(const char *apiID)
{
    api *a = find(apiID, 0);
    if (a && a->front[0]) later(a, 1, 0, 0);
}

void Release_C(const char *apiID)
{
    api *a = find(apiID, 0);
    if (a) { pthread_mutex_lock(&mu); a->used = 0; pthread_mutex_unlock(&mu); }
}

int Login_C(const char *apiID, int requestId, const char *clientId, const char *pwd, const char *version,
            const char *pcName, const char *hostName)
{
    api *a = find(apiID, 0);
    if (!a) return -1;
    later(a, 3, 3, requestId);
    return 0;
}

int LoginAccount_C(const char *apiID, int requestId, const char *qsId, const char *wtId, const char *clientId,
                   const char *investorId, const char *pwd, int interfaceType, const char *collectInfo,
                   const char *clientInfo, const char *accountType, int isAutoConfirm, int isSyncPosition,
                   const char *tradeIp, const char *brokerId, const char *appId, const char *authcode,
                   const char *userProductInfo)
{
    api *a = find(apiID, 0);
    if (!a) return -1;
    later(a, 3, 4, requestId);
    return 0;
}

/* Requests that need the investor key of a login, which the refused licence never gives. */
int QueryAsset_C(int requestId, uint64_t investorKey) { return -1; }
int QueryOrders_C(int requestId, uint64_t investorKey, const char *a, const char *b, const char *c, const char *d) { return -1; }
int QueryTrades_C(int requestId, uint64_t investorKey, const char *a, const char *b, const char *c, const char *d) { return -1; }
int QueryPosition_C(int requestId, uint64_t investorKey, const char *a, const char *b, const char *c) { return -1; }
int QueryPositionDetail_C(int requestId, uint64_t investorKey, const char *a, const char *b, const char *c) { return -1; }
int QueryCommissionRate_C(int requestId, uint64_t investorKey, const char *a, const char *b) { return -1; }
int QueryInstrument_C(int requestId, uint64_t investorKey, const char *a, const char *b) { return -1; }
int QueryMarginRate_C(int requestId, uint64_t investorKey, const char *a, const char *b) { return -1; }
int InsertOrder_C(int requestId, uint64_t investorKey, const char *instrument, const char *exchange, const char *priceType,
                  const char *direction, const char *offset, const char *hedge, double price, int volume) { return -1; }
int CancelOrder_C(int requestId, uint64_t investorKey, const char *investor, const char *exchange, const char *orderSysId,
                  const char *instrument) { return -1; }
int QueryTransferSerial_C(int requestId, uint64_t investorKey, const char *bank, int currency, const char *a, const char *b) { return -1; }
int QueryBankAccountMoney_C(int requestId, uint64_t investorKey, const char *bank, int currency, const char *a, const char *b) { return -1; }
int QueryContractBank_C(int requestId, uint64_t investorKey) { return -1; }
int QueryAccountregister_C(int requestId, uint64_t investorKey) { return -1; }
int FromBankToFuture_C(int requestId, uint64_t investorKey, const char *bank, int currency, const char *a, const char *b, double amount) { return -1; }
int FromFutureToBank_C(int requestId, uint64_t investorKey, const char *bank, int currency, const char *a, const char *b, double amount) { return -1; }
int ConfirmSettlementInfo_C(int requestId, uint64_t investorKey, const char *broker, const char *investor) { return -1; }
int QuerySettlementInfoConfirm_C(int requestId, uint64_t investorKey, const char *broker, const char *investor) { return -1; }
int QuerySettlementInfo_C(int requestId, uint64_t investorKey, const char *broker, const char *investor, const char *day) { return -1; }
int ExecOrderInsert_C(int requestId, uint64_t investorKey, const char *instrument, const char *exchange, const char *offset,
                      int volume, int autoClose, int actionType) { return -1; }
int ExecOrderCancel_C(int requestId, uint64_t investorKey, const char *instrument, const char *exchange, const char *orderId) { return -1; }
int QueryExecOrder_C(int requestId, uint64_t investorKey, const char *instrument, const char *exchange) { return -1; }
int QueryOptionCost_C(int requestId, uint64_t investorKey, const char *instrument, const char *exchange, double price) { return -1; }

/* The exports SimTradeAdapter (v1) declares in TradeImport. Initialize is where its software
 * licence is checked, and it is refused (-1) like SetSoftwareLicense_C's, so no account is ever
 * connected and every request that would need one is refused at once (-1). */
int Initialize(const char *address, const char *account) { return -1; }
int SubTradePush(void *onRspNotify, void *onRspRow) { return -1; }
void CloseT(void) {}
int QryAsset(int requestId) { return -1; }
int QryOrder(int requestId) { return -1; }
int QryPosition(int requestId) { return -1; }
int QryTrade(int requestId) { return -1; }
int QryContract(int requestId, const char *symbol) { return -1; }
int QryBank(int requestId) { return -1; }
int QryTransfer(int requestId) { return -1; }
int QryBankBalance(int requestId) { return -1; }
int SendOrder(int requestId, const char *symbol, const char *side, int offset, double price, int quantity, int orderType) { return -1; }
int CancelOrder(int requestId, const char *orderId, const char *symbol, const char *exchange) { return -1; }
int ReqBankToBroker(int requestId, double amount) { return -1; }
int ReqBrokerToBank(int requestId, double amount) { return -1; }
