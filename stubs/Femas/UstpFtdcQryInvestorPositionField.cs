// Stand-in for Femas.UstpFtdcQryInvestorPositionField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcQryInvestorPositionField
    {
        public string BrokerID { get; set; }
        public string InvestorID { get; set; }
    }
}
