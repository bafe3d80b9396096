// Stand-in for Femas.UstpFtdcQryInvestorAccountField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcQryInvestorAccountField
    {
        public string BrokerID { get; set; }
        public string InvestorID { get; set; }
        public string UserID { get; set; }
    }
}
