// Stand-in for the CTP managed trading API (Ctp.Core): a field record as the API passes it; public fields like the vendor's.
namespace Ctp.Core
{
    public class ForQuoteField
    {
        public string ExchangeID;
        public sbyte ForQuoteStatus;
        public string InsertDate;
        public string InsertTime;
        public string InstrumentID;
        public string StatusMsg;
    }
}
