// Stand-in for Femas.UstpFtdcQryTradingCodeField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcQryTradingCodeField
    {
        public string BrokerID { get; set; }
        public string InvestorID { get; set; }
    }
}
