/*
 * Stand-in for the native GMS push SDK (GMSClientSDK.dll) that Privotec.WelnoLio's
 * GMSClientInterface calls. It keeps sessions in memory and does the session work the callers
 * wait for: a handle per session, the connect callback with error 0, every push request answered
 * with result 0, state 3 while connected. GMSStub_ServerPush raises a push from the server side
 * and GMSStub_RequestCount tells how many requests of a type the sessions sent.
 */
#include <stdint.h>
#include <string.h>

typedef void (*log_cb)(const char *msg);
typedef void (*session_cb)(void *session, int event, int error, const char *msg);
typedef void (*push_cb)(void *session, const void *header, unsigned int header_length, const void *body, unsigned int body_length);
typedef void (*response_cb)(void *content, int result, const char *header, unsigned int header_length, const char *body, unsigned int body_length);

#define MAX_SESSIONS 256
#define STATE_CONNECTED 3

struct session { int state; session_cb on_event; push_cb on_push; };

static struct session sessions[MAX_SESSIONS];
static int session_count;
static intptr_t last_connected;
static log_cb sdk_log;
static int request_counts[2];

static struct session *find(void *handle)
{
    intptr_t i = (intptr_t)handle;
    return (i > 0 && i <= session_count) ? &sessions[i - 1] : 0;
}

int GMS_SDKInit(int version, log_cb log, int level)
{
    sdk_log = log;
    if (sdk_log) sdk_log("GMS stand-in SDK initialised");
    return 0;
}

void GMS_SetAuthInfo(const char *auth_info_json) { }

void *GMS_CreateServerSession(const char *server_info_json, session_cb on_event, push_cb on_push, int *error)
{
    if (session_count == MAX_SESSIONS) { *error = -1; return 0; }
    sessions[session_count].state = 0;
    sessions[session_count].on_event = on_event;
    sessions[session_count].on_push = on_push;
    *error = 0;
    return (void *)(intptr_t)++session_count;
}

int GMS_ConnectSession(void *handle, const char *auth_head_json)
{
    struct session *s = find(handle);
    if (!s) return -1;
    s->state = STATE_CONNECTED;
    last_connected = (intptr_t)handle;
    s->on_event(handle, 0, 0, "connected");
    return 0;
}

int GMS_PushRequestAsync(void *handle, void *content, response_cb on_response, int request_type, const char *header, const char *body)
{
    struct session *s = find(handle);
    if (!s || s->state != STATE_CONNECTED) { on_response(content, -1, "", 0, "", 0); return -1; }
    if (request_type == 1000 || request_type == 1001) request_counts[request_type - 1000]++;
    on_response(content, 0, header, (unsigned int)strlen(header), "{}", 2);
    return 0;
}

int GMS_GetSessionStatus(void *handle)
{
    struct session *s = find(handle);
    return s ? s->state : 0;
}

void GMS_DestructionSession(void *handle)
{
    struct session *s = find(handle);
    if (s) s->state = 0;
}

int GMSStub_ServerPush(const char *body)
{
    struct session *s = find((void *)last_connected);
    if (!s || s->state != STATE_CONNECTED) return -1;
    s->on_push((void *)last_connected, "{}", 2, body, (unsigned int)strlen(body));
    return 0;
}

int GMSStub_RequestCount(int request_type)
{
    return (request_type == 1000 || request_type == 1001) ? request_counts[request_type - 1000] : 0;
}
