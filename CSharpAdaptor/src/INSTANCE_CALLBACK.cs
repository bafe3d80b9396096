/*
 * Holds one instance's four inbound handlers, which DispatchMessage selects by message type.
 */
namespace CSharpAdaptor
{
    public class INSTANCE_CALLBACK
    {
        public funcHandleCB EventCallBack;
        public funcHandleCB MethodSyncCallBack;
        public funcHandleCB MethodAsyncCallBack;
        public funcHandleCB MethodRespCallBack;
    }
}
