// Stand-in for Femas.UstpFtdcReqQryInvestorPositionCombDetailField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcReqQryInvestorPositionCombDetailField
    {
        public string BrokerID { get; set; }
        public string InvestorID { get; set; }
    }
}
