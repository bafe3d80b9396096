// Stand-in for Femas.ReasonCode (Femas trading API wrapper): the disconnect reasons handed to
// OnFrontDisconnected / OnQryFrontDisconnected.
namespace Femas
{
    public static class ReasonCode
    {
        public const int REASON_NETWORKREAD = 0x1001;
        public const int REASON_NETWORKWRITE = 0x1002;
        public const int REASON_HEARTBEATTIMEOUT = 0x2001;
        public const int REASON_SENDHEARTBEATFAILED = 0x2002;
        public const int REASON_RECVERRORPACKAGE = 0x2003;
    }
}
