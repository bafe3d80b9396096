// Stand-in for the CTP managed trading API (Ctp.Core): a field record as the API passes it; public fields like the vendor's.
namespace Ctp.Core
{
    public class RtnCFMMCTradingAccountTokenResponseData
    {
        public string AccountID;
        public string BrokerID;
        public int KeyID;
        public string ParticipantID;
        public string Token;
    }
}
