// Stand-in for Femas.UstpFtdcReqQryInvestorPositionDetailField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcReqQryInvestorPositionDetailField
    {
        public string BrokerID { get; set; }
        public string InvestorID { get; set; }
    }
}
