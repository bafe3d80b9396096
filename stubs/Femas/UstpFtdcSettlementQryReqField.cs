// Stand-in for Femas.UstpFtdcSettlementQryReqField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcSettlementQryReqField
    {
        public string BrokerID { get; set; }
        public string InvestorID { get; set; }
        public string TradingDay { get; set; }
    }
}
