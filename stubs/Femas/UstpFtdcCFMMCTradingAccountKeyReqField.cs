// Stand-in for Femas.UstpFtdcCFMMCTradingAccountKeyReqField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcCFMMCTradingAccountKeyReqField
    {
        public string BrokerID { get; set; }
        public string InvestorID { get; set; }
    }
}
