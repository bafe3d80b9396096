// Stand-in for Femas.UstpFtdcQryInvestorMarginField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcQryInvestorMarginField
    {
        public string BrokerID { get; set; }
        public string ExchangeID { get; set; }
        public EnumHedgeFlagType HedgeFlag { get; set; }
        public string InstrumentID { get; set; }
        public string InvestorID { get; set; }
        public string UserID { get; set; }
    }
}
