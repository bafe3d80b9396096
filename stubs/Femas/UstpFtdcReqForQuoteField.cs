// Stand-in for Femas.UstpFtdcReqForQuoteField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcReqForQuoteField
    {
        public string BrokerID { get; set; }
        public string ClientID { get; set; }
        public string ExchangeID { get; set; }
        public string InstrumentID { get; set; }
        public string InvestorID { get; set; }
        public string UserID { get; set; }
    }
}
