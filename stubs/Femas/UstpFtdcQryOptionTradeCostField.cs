// Stand-in for Femas.UstpFtdcQryOptionTradeCostField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcQryOptionTradeCostField
    {
        public string BrokerID { get; set; }
        public string ExchangeID { get; set; }
        public EnumHedgeFlagType HedgeFlag { get; set; }
        public double InputPrice { get; set; }
        public string InstrumentID { get; set; }
        public string InvestorID { get; set; }
        public string UserID { get; set; }
    }
}
