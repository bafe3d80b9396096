// Stand-in for hundsun.t2sdk.CT2CallbackInterface (T2 SDK): the connection events a caller
// overrides; the stand-in connection raises OnConnect, OnRegister, OnReceivedBizMsg (pushes)
// and OnClose.
namespace hundsun.t2sdk
{
    public abstract class CT2CallbackInterface
    {
        public abstract void OnConnect(CT2Connection lpConnection);

        public abstract void OnRegister(CT2Connection lpConnection);

        public abstract void OnClose(CT2Connection lpConnection);

        public abstract void OnReceivedBizMsg(CT2Connection lpConnection, int hSend, CT2BizMessage lpMsg);
    }
}
