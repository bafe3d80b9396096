// Stand-in for the CTP managed trading API (Ctp.Core): a field record as the API passes it; public fields like the vendor's.
namespace Ctp.Core
{
    public class UserLoginResponseData
    {
        public int FrontID;
        public string LoginTime;
        public string MaxOrderRef;
        public int SessionID;
        public string TradingDay;
    }
}
