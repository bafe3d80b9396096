/*
 * Holds the four delegates a component uses to send events, sync and async method calls, and
 * responses; Adator fills them with its own Call* methods.
 */
namespace CSharpAdaptor
{
    public class ADAPTER_INFO
    {
        public funcHandleCB pEvent = null;
        public funcHandleCB pMethodSync = null;
        public funcHandleCB pMethodAsync = null;
        public funcHandleCB pMethodResp = null;
        public ADAPTER_INFO(funcHandleCB pfnEvent,
            funcHandleCB pfnSync,
            funcHandleCB pfnAsync,
            funcHandleCB pfnResp)
        {
            this.pEvent = pfnEvent;
            this.pMethodSync = pfnSync;
            this.pMethodAsync = pfnAsync;
            this.pMethodResp = pfnResp;
        }
    }
}
