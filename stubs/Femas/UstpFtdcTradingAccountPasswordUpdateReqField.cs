// Stand-in for Femas.UstpFtdcTradingAccountPasswordUpdateReqField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcTradingAccountPasswordUpdateReqField
    {
        public string BrokerID { get; set; }
        public string InvestorID { get; set; }
        public string NewPassword { get; set; }
        public string OldPassword { get; set; }
    }
}
