/* Stand-in for the FIX API library (FixApi.dll) behind Flight.TradeCore's FixDLLImport: the
 * connection, session, request-field and answer calls, the report subscriptions and the terminal
 * information call, with the counter's work done in memory in this process.
 *
 * The in-memory counter:
 * - connects to any non-empty address; the connect user and password are taken as given;
 * - login (16468, account 605, password 598): an account's first login opens it with that
 *   password, a later login with another password is refused; an empty password is refused;
 * - trade codes (16106): one per exchange; asset (16303): one RMB row from the account's book;
 * - order (16150/16116) of a listed contract: kept with a local number (681); a market order
 *   (1681 "2") or a limit order (682) that reaches the contract's last price fills at once at that
 *   last price (753 "2", 528 filled), another limit order rests (status 753 "6"); a buy is 683
 *   "1"; a close beyond the position held is refused; each change is pushed to the order
 *   subscribers, each fill to the trade subscribers, from a report thread, in that order;
 *   a cancel is reported as the cancel record (755 "W", 753 "1");
 * - cancel (16153/16117): cancels a resting order by local number (681), refuses an unknown or
 *   finished one; orders (16151) and trades (16161) are answered from what it holds;
 * - contracts (16203): a short fixed list with their multiples and last prices; positions
 *   (16154): a row per contract and side held (739 "2"; otherwise a row per lot still open); other
 *   functions refuse.
 * The account's book keeps its funds and positions from its fills: the starting deposit
 * (DEPOSIT), the lots its opens made (a close takes the oldest lots of the side it closes), fees
 * (FEE_RATE of the fill's value) and close profit; margin is held at MARGIN_RATE of a lot's open
 * value; the balance adds close and position profit (at the last price) and takes off fees.
 * Every call that needs an account (605) refuses until that account has logged in.
 * Quotes: Fix_SubscribeQuote takes a ";"-separated symbol list (none: every symbol);
 * FixStub_FeedQuote("719=rb2610;729=3520;...") publishes a quote record to the quote
 * subscribers of its symbol (719), from the report thread, and moves a listed contract's last
 * price to its 729; Fix_Unsubscibe ends a subscription. */
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define MAXF 48
#define VLEN 96

typedef struct { int n; int id[MAXF]; char v[MAXF][VLEN]; } rec;
typedef struct { int used, conn, func, code; rec req; rec *rows; int nrows; char err[256]; } session;
typedef int (*cb_t)(int conn, int sess, int nSubs, void *data);
typedef int (*conn_cb_t)(int conn, int nEvent, void *data);
typedef struct { int used, kind, conn, id; cb_t fn; void *data; } sub;
typedef struct { char account[VLEN]; char pwd[VLEN]; int logged; double fees, close_profit; } acct;
/* A lot an open made: side "1" long, "2" short; volume still held and volume closed. */
typedef struct { char account[VLEN], symbol[VLEN], exch[8], side[2], trade[16], date[16]; int volume, closed, mult; double price, close_profit; } lot;
typedef struct { const char *symbol, *name, *exch; int mult; double tick, last; } contract;

#define DEPOSIT 1000000.0
#define MARGIN_RATE 0.1
#define FEE_RATE 0.0001
typedef struct { int kind; rec r; } push;

static pthread_mutex_t mu = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t cv = PTHREAD_COND_INITIALIZER;
static int initialized, next_conn = 1, next_sub = 1, next_order = 1, next_trade = 1;
static int conns[256];
static session *sessions; static int nsessions;
static sub subs[64];
static acct accts[64]; static int naccts;
static rec *orders; static int norders;
static rec *trades; static int ntrades;
static push *queue; static int nqueue, qcap;
static lot *lots; static int nlots;
static contract contracts[] = {
    {"IF2612", "沪深300股指2612", "ZJ", 300, 0.2, 4000}, {"rb2612", "螺纹钢2612", "SQ", 10, 1, 3500}, {"m2612", "豆粕2612", "DL", 10, 1, 3000},
};
#define NCONTRACTS (int)(sizeof contracts / sizeof contracts[0])
static pthread_t worker; static int worker_started;

static const char *rget(const rec *r, int id)
{
    for (int i = 0; i < r->n; i++) if (r->id[i] == id) return r->v[i];
    return "";
}
static void rset(rec *r, int id, const char *v)
{
    for (int i = 0; i < r->n; i++) if (r->id[i] == id) { snprintf(r->v[i], VLEN, "%s", v ? v : ""); return; }
    if (r->n < MAXF) { r->id[r->n] = id; snprintf(r->v[r->n], VLEN, "%s", v ? v : ""); r->n++; }
}
static void rsetd(rec *r, int id, double d) { char b[64]; snprintf(b, sizeof b, "%.10g", d); rset(r, id, b); }
static void rseti(rec *r, int id, long d) { char b[64]; snprintf(b, sizeof b, "%ld", d); rset(r, id, b); }
static void addrow(session *s, const rec *r)
{
    s->rows = realloc(s->rows, sizeof(rec) * (s->nrows + 1));
    s->rows[s->nrows++] = *r;
}
static void fail(session *s, int code, const char *msg) { s->code = code; snprintf(s->err, sizeof s->err, "%s", msg); }
static void now_fields(rec *r, int dateId, int timeId)
{
    char b[32]; time_t t = time(NULL); struct tm tm; localtime_r(&t, &tm);
    strftime(b, sizeof b, "%Y.%m.%d", &tm); rset(r, dateId, b);
    strftime(b, sizeof b, "%H:%M:%S", &tm); rset(r, timeId, b);
}

static session *sess_get(int h) { return (h > 0 && h <= nsessions && sessions[h - 1].used) ? &sessions[h - 1] : NULL; }
static int sess_new(int conn)
{
    int h = 0;
    for (int i = 0; i < nsessions; i++) if (!sessions[i].used) { h = i + 1; break; }
    if (!h) { sessions = realloc(sessions, sizeof(session) * (nsessions + 1)); h = ++nsessions; }
    session *s = &sessions[h - 1];
    memset(s, 0, sizeof *s); s->used = 1; s->conn = conn;
    return h;
}
static void sess_free(int h) { session *s = sess_get(h); if (s) { free(s->rows); memset(s, 0, sizeof *s); } }

static acct *find_acct(const char *account)
{
    for (int i = 0; i < naccts; i++) if (!strcmp(accts[i].account, account)) return &accts[i];
    return NULL;
}

enum { SUB_QUOTE = 4 };
static char quote_filter[64][1024];
/* A quote goes to a quote subscription whose list is empty or names its symbol. */
static int quote_wanted(int slot, const push *p)
{
    if (p->kind != SUB_QUOTE || !quote_filter[slot][0]) return 1;
    char list[1026]; snprintf(list, sizeof list, ";%s;", quote_filter[slot]);
    char key[VLEN + 2]; snprintf(key, sizeof key, ";%s;", rget(&p->r, 719));
    return strstr(list, key) != NULL;
}

/* Report thread: hands each queued order/fill report to the subscribers of its kind, in the
 * order the counter produced them, outside the counter's lock. */
static void *report_loop(void *arg)
{
    (void)arg;
    for (;;) {
        pthread_mutex_lock(&mu);
        while (nqueue == 0) pthread_cond_wait(&cv, &mu);
        push p = queue[0];
        memmove(queue, queue + 1, sizeof(push) * (nqueue - 1)); nqueue--;
        sub targets[64]; int nt = 0;
        for (int i = 0; i < 64; i++) if (subs[i].used && subs[i].kind == p.kind && quote_wanted(i, &p)) targets[nt++] = subs[i];
        int hs[64];
        for (int i = 0; i < nt; i++) { hs[i] = sess_new(targets[i].conn); addrow(sess_get(hs[i]), &p.r); }
        pthread_mutex_unlock(&mu);
        for (int i = 0; i < nt; i++) targets[i].fn(targets[i].conn, hs[i], targets[i].id, targets[i].data);
        pthread_mutex_lock(&mu);
        for (int i = 0; i < nt; i++) sess_free(hs[i]);
        pthread_mutex_unlock(&mu);
    }
    return NULL;
}
static void enqueue(int kind, const rec *r)
{
    if (nqueue == qcap) { qcap = qcap ? qcap * 2 : 16; queue = realloc(queue, sizeof(push) * qcap); }
    queue[nqueue].kind = kind; queue[nqueue].r = *r; nqueue++;
    if (!worker_started) { pthread_create(&worker, NULL, report_loop, NULL); pthread_detach(worker); worker_started = 1; }
    pthread_cond_signal(&cv);
}

enum { SUB_ORDER = 1, SUB_TRADE = 2, SUB_MSG = 3 };

static contract *find_contract(const char *symbol)
{
    for (int i = 0; i < NCONTRACTS; i++) if (!strcmp(contracts[i].symbol, symbol)) return &contracts[i];
    return NULL;
}
static int lot_open(const lot *l, const char *account, const char *symbol, const char *side)
{
    return l->volume > 0 && !strcmp(l->account, account) && (!symbol || !strcmp(l->symbol, symbol)) && (!side || !strcmp(l->side, side));
}
static int held(const char *account, const char *symbol, const char *side)
{
    int n = 0;
    for (int i = 0; i < nlots; i++) if (lot_open(&lots[i], account, symbol, side)) n += lots[i].volume;
    return n;
}
static double lot_margin(const lot *l) { return l->price * l->volume * l->mult * MARGIN_RATE; }
static double lot_profit(const lot *l)
{
    contract *c = find_contract(l->symbol);
    return ((c ? c->last : l->price) - l->price) * l->volume * l->mult * (!strcmp(l->side, "1") ? 1 : -1);
}
/* Books a fill in the account's book: an open (1718 "1") adds a lot on its side (683 "1" buy:
 * long), a close takes its volume from the oldest lots of the other side. */
static void book(acct *a, const rec *t, const contract *c, double price, long qty)
{
    const char *side = rget(t, 683);
    a->fees += price * qty * c->mult * FEE_RATE;
    if (!strcmp(rget(t, 1718), "1")) {
        lots = realloc(lots, sizeof(lot) * (nlots + 1));
        lot *l = &lots[nlots++];
        memset(l, 0, sizeof *l);
        snprintf(l->account, VLEN, "%s", a->account); snprintf(l->symbol, VLEN, "%s", c->symbol);
        snprintf(l->exch, sizeof l->exch, "%s", c->exch); snprintf(l->side, sizeof l->side, "%s", !strcmp(side, "1") ? "1" : "2");
        snprintf(l->trade, sizeof l->trade, "%s", rget(t, 522));
        time_t now = time(NULL); struct tm tm; localtime_r(&now, &tm); strftime(l->date, sizeof l->date, "%Y-%m-%d", &tm);
        l->volume = (int)qty; l->mult = c->mult; l->price = price;
        return;
    }
    const char *closes = !strcmp(side, "1") ? "2" : "1";
    for (int i = 0; i < nlots && qty > 0; i++) {
        lot *l = &lots[i];
        if (!lot_open(l, a->account, c->symbol, closes)) continue;
        int take = qty < l->volume ? (int)qty : l->volume;
        double made = (price - l->price) * take * l->mult * (!strcmp(l->side, "1") ? 1 : -1);
        l->volume -= take; l->closed += take; l->close_profit += made; a->close_profit += made; qty -= take;
    }
}

static void fill(rec *o, acct *a, contract *c)
{
    long qty = atol(rget(o, 684));
    rseti(o, 528, qty);
    rset(o, 753, "2");
    rec t = {0};
    rseti(&t, 522, next_trade++);
    int ids[] = {681, 1716, 599, 719, 1718, 683, 1717, 605};
    for (unsigned i = 0; i < sizeof ids / sizeof ids[0]; i++) rset(&t, ids[i], rget(o, ids[i]));
    rsetd(&t, 525, c->last);
    rseti(&t, 528, qty);
    now_fields(&t, 526, 527);
    rset(&t, 1855, rget(&t, 526));
    double fees = a->fees;
    book(a, &t, c, c->last, qty);
    rsetd(&t, 1234, a->fees - fees);
    trades = realloc(trades, sizeof(rec) * (ntrades + 1)); trades[ntrades++] = t;
    enqueue(SUB_ORDER, o);
    enqueue(SUB_TRADE, &t);
}

/* Volume of the account's resting closes that close the side ("1" long: sells close it). */
static int closing(const char *account, const char *symbol, const char *side)
{
    int n = 0;
    for (int i = 0; i < norders; i++) {
        const rec *o = &orders[i];
        if (!strcmp(rget(o, 605), account) && !strcmp(rget(o, 719), symbol) && !strcmp(rget(o, 753), "6") && strcmp(rget(o, 755), "W")
            && strcmp(rget(o, 1718), "1") && strcmp(rget(o, 683), side))
            n += atoi(rget(o, 684));
    }
    return n;
}
/* 16154: by lot (a row per lot still open), or a row per contract and side held, with 729 the
 * last price (the adapter takes the open price back out of it and the position profit 1773). */
static void positions(session *s, const char *account, int by_lot)
{
    for (int i = 0; i < nlots; i++) {
        lot *l = &lots[i];
        if (!lot_open(l, account, NULL, NULL)) continue;
        rec r = {0};
        rset(&r, 605, account); rset(&r, 719, l->symbol); rset(&r, 599, l->exch); rset(&r, 683, l->side); rset(&r, 1717, "0");
        if (by_lot) {
            rset(&r, 603, l->date); rset(&r, 522, l->trade); rseti(&r, 1807, l->volume); rseti(&r, 724, l->closed);
            rseti(&r, 757, l->volume); rseti(&r, 1460, l->volume); rseti(&r, 684, l->volume); rsetd(&r, 1209, l->price);
            addrow(s, &r);
            continue;
        }
        int first = 1;
        for (int j = 0; j < i; j++) if (lot_open(&lots[j], account, l->symbol, l->side)) first = 0;
        if (!first) continue;
        int volume = 0, closed = 0; double cost = 0, margin = 0, profit = 0, close_profit = 0;
        for (int j = i; j < nlots; j++) {
            if (!lot_open(&lots[j], account, l->symbol, l->side)) continue;
            volume += lots[j].volume; closed += lots[j].closed; cost += lots[j].price * lots[j].volume;
            margin += lot_margin(&lots[j]); profit += lot_profit(&lots[j]); close_profit += lots[j].close_profit;
        }
        int frozen = closing(account, l->symbol, l->side);
        contract *c = find_contract(l->symbol);
        rseti(&r, 1752, l->mult); rseti(&r, 1807, volume); rseti(&r, 757, volume); rseti(&r, 724, closed); rseti(&r, 1722, 0);
        rseti(&r, 1460, volume - frozen); rseti(&r, 1861, volume - frozen); rseti(&r, 1860, frozen);
        rsetd(&r, 1720, margin); rsetd(&r, 1773, profit); rsetd(&r, 1774, profit); rsetd(&r, 1776, close_profit);
        rsetd(&r, 1209, cost / volume); rsetd(&r, 729, c ? c->last : cost / volume);
        addrow(s, &r);
    }
}

static void run(session *s)
{
    const char *account = rget(&s->req, 605);
    acct *a = find_acct(account);
    if (s->func == 16468) {
        const char *pwd = rget(&s->req, 598);
        if (!*account || !*pwd) { fail(s, -1, "账号或密码为空"); return; }
        if (!a) {
            if (naccts == 64) { fail(s, -1, "账户数已满"); return; }
            a = &accts[naccts++]; snprintf(a->account, VLEN, "%s", account); snprintf(a->pwd, VLEN, "%s", pwd);
        } else if (strcmp(a->pwd, pwd)) { fail(s, -1, "客户密码错误"); return; }
        a->logged = 1;
        rec r = {0}; rset(&r, 605, account); rset(&r, 1777, "");
        addrow(s, &r);
        return;
    }
    if (!a || !a->logged) { fail(s, -1, "客户未登录"); return; }
    switch (s->func) {
    case 16106: {
        const char *ex[] = {"ZJ", "ZZ", "SQ", "DL", "SN", "GZ"};
        for (int i = 0; i < 6; i++) {
            rec r = {0}; char code[VLEN];
            snprintf(code, sizeof code, "%s%s", ex[i], account);
            rset(&r, 1716, code); rset(&r, 605, account); rset(&r, 599, ex[i]);
            addrow(s, &r);
        }
        return;
    }
    case 16303: {
        double frozen = 0, margin = 0, profit = 0;
        for (int i = 0; i < norders; i++) {
            contract *c = find_contract(rget(&orders[i], 719));
            if (c && !strcmp(rget(&orders[i], 605), account) && !strcmp(rget(&orders[i], 753), "6") && strcmp(rget(&orders[i], 755), "W")
                && !strcmp(rget(&orders[i], 1718), "1"))
                frozen += atof(rget(&orders[i], 682)) * atol(rget(&orders[i], 684)) * c->mult * MARGIN_RATE;
        }
        for (int i = 0; i < nlots; i++)
            if (lot_open(&lots[i], account, NULL, NULL)) { margin += lot_margin(&lots[i]); profit += lot_profit(&lots[i]); }
        double balance = DEPOSIT + a->close_profit + profit - a->fees, available = balance - margin - frozen;
        rec r = {0};
        rset(&r, 716, account); rset(&r, 605, account); rset(&r, 511, "RMB");
        rsetd(&r, 1779, balance); rsetd(&r, 803, DEPOSIT); rsetd(&r, 1461, frozen);
        rsetd(&r, 1720, margin); rsetd(&r, 1735, margin); rsetd(&r, 1746, a->fees); rsetd(&r, 1776, a->close_profit); rsetd(&r, 1774, profit);
        rsetd(&r, 619, available); rsetd(&r, 617, available > 0 ? available : 0);
        addrow(s, &r);
        return;
    }
    case 16150: case 16116: {
        long qty = atol(rget(&s->req, 684));
        const char *sym = *rget(&s->req, 719) ? rget(&s->req, 719) : rget(&s->req, 1060);
        if (strcmp(rget(&s->req, 598), a->pwd)) { fail(s, -1, "操作口令错误"); return; }
        if (qty <= 0) { fail(s, -1, "委托数量错误"); return; }
        if (!*sym) { fail(s, -1, "合约代码为空"); return; }
        contract *c = find_contract(sym);
        if (!c) { fail(s, -1, "合约代码不存在"); return; }
        if (strcmp(rget(&s->req, 1718), "1") && held(account, sym, !strcmp(rget(&s->req, 683), "1") ? "2" : "1") < qty) { fail(s, -1, "可平仓数量不足"); return; }
        rec o = s->req;
        rset(&o, 719, sym);
        rseti(&o, 681, next_order++);
        rset(&o, 753, "6"); rset(&o, 755, ""); rseti(&o, 528, 0);
        now_fields(&o, 7107, 750);
        rset(&o, 1836, rget(&o, 7107));
        orders = realloc(orders, sizeof(rec) * (norders + 1)); orders[norders++] = o;
        rec *stored = &orders[norders - 1];
        addrow(s, stored);
        enqueue(SUB_ORDER, stored);
        double limit = atof(rget(stored, 682));
        if (!strcmp(rget(stored, 1681), "2") || (!strcmp(rget(stored, 683), "1") ? limit >= c->last : limit <= c->last)) fill(stored, a, c);
        return;
    }
    case 16153: case 16117: {
        const char *no = rget(&s->req, 681);
        for (int i = 0; i < norders; i++) {
            rec *o = &orders[i];
            if (strcmp(rget(o, 681), no) || strcmp(rget(o, 605), account)) continue;
            if (strcmp(rget(o, 753), "6") || !strcmp(rget(o, 755), "W")) { fail(s, -1, "委托已成交或已撤销，不能撤单"); return; }
            rset(o, 755, "W"); rset(o, 753, "1"); rset(o, 886, rget(o, 684)); rset(o, 830, "已撤单");
            rec r = {0}; rset(&r, 681, no); addrow(s, &r);
            enqueue(SUB_ORDER, o);
            return;
        }
        fail(s, -1, "委托不存在");
        return;
    }
    case 16151:
        for (int i = 0; i < norders; i++) if (!strcmp(rget(&orders[i], 605), account)) addrow(s, &orders[i]);
        return;
    case 16161:
        for (int i = 0; i < ntrades; i++) if (!strcmp(rget(&trades[i], 605), account)) addrow(s, &trades[i]);
        return;
    case 16154:
        positions(s, account, strcmp(rget(&s->req, 739), "2") != 0);
        return;
    case 16203:
        for (int i = 0; i < NCONTRACTS; i++) {
            rec r = {0};
            rset(&r, 719, contracts[i].symbol); rset(&r, 722, contracts[i].name); rset(&r, 599, contracts[i].exch);
            rset(&r, 590, "2099.12.31"); rseti(&r, 1752, contracts[i].mult); rsetd(&r, 594, contracts[i].tick);
            rseti(&r, 686, 100); rseti(&r, 1755, 1); rset(&r, 9020, "F");
            addrow(s, &r);
        }
        return;
    default: {
        char m[64]; snprintf(m, sizeof m, "功能%d不支持", s->func); fail(s, -1, m);
    }
    }
}

int Fix_Initialize(void) { pthread_mutex_lock(&mu); initialized = 1; pthread_mutex_unlock(&mu); return 1; }
int Fix_Uninitialize(void) { pthread_mutex_lock(&mu); initialized = 0; pthread_mutex_unlock(&mu); return 1; }
int Fix_SetAppInfo(const char *app, const char *ver) { return app && *app ? 1 : 0; }
int Fix_SetDefaultInfo(const char *user, const char *wtfs, const char *fbdm, const char *dest) { return 1; }

int Fix_ConnectEx(const char *addr, const char *user, const char *pwd, const char *certFile, const char *certPwd,
                  const char *caFile, const char *protocol, int verify, int timeout)
{
    pthread_mutex_lock(&mu);
    int h = 0;
    if (initialized && addr && *addr && next_conn < 256) { h = next_conn++; conns[h] = 1; }
    pthread_mutex_unlock(&mu);
    return h;
}
int Fix_IsConnect(int conn)
{
    pthread_mutex_lock(&mu);
    int ok = conn > 0 && conn < 256 && conns[conn];
    pthread_mutex_unlock(&mu);
    return ok ? 1 : 0;
}
int Fix_Close(int conn)
{
    pthread_mutex_lock(&mu);
    if (conn > 0 && conn < 256) conns[conn] = 0;
    for (int i = 0; i < 64; i++) if (subs[i].used && subs[i].conn == conn) subs[i].used = 0;
    pthread_mutex_unlock(&mu);
    return 1;
}
int Fix_AllocateSession(int conn)
{
    pthread_mutex_lock(&mu);
    int h = (conn > 0 && conn < 256 && conns[conn]) ? sess_new(conn) : 0;
    pthread_mutex_unlock(&mu);
    return h;
}
int Fix_ReleaseSession(int h) { pthread_mutex_lock(&mu); sess_free(h); pthread_mutex_unlock(&mu); return 1; }
int Fix_SetTimeOut(int h, int t) { return 1; }
int Fix_CreateHead(int h, int func)
{
    pthread_mutex_lock(&mu);
    session *s = sess_get(h);
    if (s) { s->func = func; s->req.n = 0; }
    pthread_mutex_unlock(&mu);
    return s ? 1 : 0;
}
int Fix_SetString(int h, int id, const char *v)
{
    pthread_mutex_lock(&mu);
    session *s = sess_get(h);
    if (s) rset(&s->req, id, v);
    pthread_mutex_unlock(&mu);
    return s ? 1 : 0;
}
int Fix_SetLong(int h, int id, int v) { char b[32]; snprintf(b, sizeof b, "%d", v); return Fix_SetString(h, id, b); }
int Fix_SetDouble(int h, int id, double v) { char b[64]; snprintf(b, sizeof b, "%.10g", v); return Fix_SetString(h, id, b); }
int Fix_Run(int h)
{
    pthread_mutex_lock(&mu);
    session *s = sess_get(h);
    int ok = 0;
    if (s && conns[s->conn]) {
        free(s->rows); s->rows = NULL; s->nrows = 0; s->code = 0; s->err[0] = 0;
        run(s);
        ok = s->code >= 0;
    } else if (s) fail(s, -1, "连接已断开");
    pthread_mutex_unlock(&mu);
    return ok ? 1 : 0;
}
int Fix_GetCode(int h)
{
    pthread_mutex_lock(&mu);
    session *s = sess_get(h);
    int c = s ? s->code : -1;
    pthread_mutex_unlock(&mu);
    return c;
}
int Fix_GetErrMsg(int h, char *buf, int size)
{
    pthread_mutex_lock(&mu);
    session *s = sess_get(h);
    if (buf && size > 0) snprintf(buf, size, "%s", s ? s->err : "会话不存在");
    pthread_mutex_unlock(&mu);
    return 1;
}
int Fix_GetCount(int h)
{
    pthread_mutex_lock(&mu);
    session *s = sess_get(h);
    int n = s ? s->nrows : 0;
    pthread_mutex_unlock(&mu);
    return n;
}
/* Row -1 reads the answer's first row, as the adapter does for a single-row answer. */
int Fix_GetItem(int h, int id, char *buf, int size, int row)
{
    pthread_mutex_lock(&mu);
    session *s = sess_get(h);
    if (row < 0) row = 0;
    const char *v = (s && row < s->nrows) ? rget(&s->rows[row], id) : "";
    if (buf && size > 0) snprintf(buf, size, "%s", v);
    pthread_mutex_unlock(&mu);
    return 1;
}
int Fix_GetLong(int h, int id, int row) { char b[VLEN]; Fix_GetItem(h, id, b, sizeof b, row); return atoi(b); }
double Fix_GetDouble(int h, int id, int row) { char b[VLEN]; Fix_GetItem(h, id, b, sizeof b, row); return atof(b); }
/* The counter's password encoding is left to the counter: the text goes as given. */
int Fix_Encode(char *data) { return data ? (int)strlen(data) : 0; }

static int subscribe(int kind, int conn, cb_t fn, void *data)
{
    pthread_mutex_lock(&mu);
    int id = 0;
    if (conn > 0 && conn < 256 && conns[conn] && fn)
        for (int i = 0; i < 64; i++)
            if (!subs[i].used) { subs[i] = (sub){1, kind, conn, next_sub++, fn, data}; id = subs[i].id; break; }
    pthread_mutex_unlock(&mu);
    return id;
}
int Fix_SubscribeOrderRtn(int conn, cb_t fn, void *data, const char *khh, const char *gsdm, const char *yyb, const char *type) { return subscribe(SUB_ORDER, conn, fn, data); }
int Fix_SubscribeTradeRtn(int conn, cb_t fn, void *data, const char *khh, const char *gsdm, const char *yyb, const char *type) { return subscribe(SUB_TRADE, conn, fn, data); }
int Fix_SubscribeTrdMessage(int conn, cb_t fn, void *data, const char *khh, const char *gsdm, const char *yyb, const char *type) { return subscribe(SUB_MSG, conn, fn, data); }
/* The in-memory counter never drops a connection, so the event callback is only registered. */
int Fix_SetConnEventEx(int conn, conn_cb_t fn, void *data)
{
    pthread_mutex_lock(&mu);
    int id = (conn > 0 && conn < 256 && conns[conn] && fn) ? next_sub++ : 0;
    pthread_mutex_unlock(&mu);
    return id;
}
int GetSystemInfo(char *info, int infoSize, char *infoInt, int infoIntSize)
{
    if (info && infoSize > 0) snprintf(info, infoSize, "%s", "OS=Linux@stand-in");
    if (infoInt && infoIntSize > 0) snprintf(infoInt, infoIntSize, "%s", "0");
    return 0;
}

int Fix_SubscribeQuote(int conn, cb_t fn, void *data, const char *market, const char *symbols)
{
    int id = subscribe(SUB_QUOTE, conn, fn, data);
    pthread_mutex_lock(&mu);
    for (int i = 0; i < 64; i++)
        if (id && subs[i].used && subs[i].id == id) snprintf(quote_filter[i], sizeof quote_filter[i], "%s", symbols ? symbols : "");
    pthread_mutex_unlock(&mu);
    return id;
}
int Fix_Unsubscibe(int conn, int id)
{
    pthread_mutex_lock(&mu);
    int ok = 0;
    for (int i = 0; i < 64; i++)
        if (subs[i].used && subs[i].conn == conn && subs[i].id == id) { subs[i].used = 0; ok = 1; }
    pthread_mutex_unlock(&mu);
    return ok;
}
int FixStub_FeedQuote(const char *fields)
{
    rec r = {0};
    char buf[4096]; snprintf(buf, sizeof buf, "%s", fields ? fields : "");
    for (char *save = NULL, *f = strtok_r(buf, ";", &save); f; f = strtok_r(NULL, ";", &save)) {
        char *eq = strchr(f, '=');
        if (eq) { *eq = 0; rset(&r, atoi(f), eq + 1); }
    }
    pthread_mutex_lock(&mu);
    contract *c = find_contract(rget(&r, 719));
    if (c && *rget(&r, 729)) c->last = atof(rget(&r, 729));
    enqueue(SUB_QUOTE, &r);
    pthread_mutex_unlock(&mu);
    return 1;
}
