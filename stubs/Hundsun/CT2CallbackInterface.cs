// Stand-in for hundsun.t2sdk.CT2CallbackInterface (T2 SDK): the connection events a caller
// overrides; the stand-in connection raises OnConnect, OnRegister, OnReceivedBizMsg (pushes)
// and OnClose.
namespace hundsun.t2sdk
{
    public abstract unsafe class CT2CallbackInterface
    {
        public abstract void OnConnect(CT2Connection lpConnection);

        public abstract void OnSafeConnect(CT2Connection lpConnection);

        public abstract void OnRegister(CT2Connection lpConnection);

        public abstract void OnClose(CT2Connection lpConnection);

        public abstract void OnSent(CT2Connection lpConnection, int hSend, void* lpData, int nLength, int nQueuingData);

        public abstract void OnReceivedBiz(CT2Connection lpConnection, int hSend, string lppStr, CT2UnPacker lppUnPacker, int nResult);

        public abstract void OnReceivedBizEx(CT2Connection lpConnection, int hSend, CT2RespondData lpRetData, string lppStr, CT2UnPacker lppUnPacker, int nResult);

        public abstract void OnReceivedBizMsg(CT2Connection lpConnection, int hSend, CT2BizMessage lpMsg);
    }
}
