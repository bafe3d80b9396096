// Stand-in for the CTP managed trading API (Ctp.Core): a field record as the API passes it; public fields like the vendor's.
namespace Ctp.Core
{
    public class OrderActionRequestData
    {
        public sbyte ActionFlag;
        public string BrokerID;
        public string ExchangeID;
        public int FrontID;
        public string InstrumentID;
        public string InvestorID;
        public string OrderRef;
        public string OrderSysID;
        public int RequestID;
        public int SessionID;
    }
}
