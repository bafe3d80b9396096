/* Stands in for the native host's Middle.dll, whose Call export takes every message a C# component
 * sends out through CSharpAdaptor. Here Call hands the message to the handler that the host side
 * registered with SetCallHandler and returns its answer, so a call out of the adaptor reaches the
 * host and comes back. Built as libMiddle.so, the name Mono looks up for DllImport("Middle.dll"). */

typedef int (*CallHandler)(const char *sDestName, const char *sSrcName, const char *sType,
                           const char *sFuncName, void *pParam, int bAsyn);

static CallHandler g_handler;

void SetCallHandler(CallHandler handler)
{
    g_handler = handler;
}

int Call(const char *sDestName, const char *sSrcName, const char *sType, const char *sFuncName,
         void *pParam, int bAsyn)
{
    if (g_handler == 0)
    {
        return -104; /* CORE_CALL_ERR_CORE_NULL: no host registered */
    }
    return g_handler(sDestName, sSrcName, sType, sFuncName, pParam, bAsyn);
}
