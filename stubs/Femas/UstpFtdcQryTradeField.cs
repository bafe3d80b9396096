// Stand-in for Femas.UstpFtdcQryTradeField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcQryTradeField
    {
        public string BrokerID { get; set; }
        public string InvestorID { get; set; }
    }
}
