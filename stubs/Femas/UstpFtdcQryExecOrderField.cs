// Stand-in for Femas.UstpFtdcQryExecOrderField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcQryExecOrderField
    {
        public string BrokerID { get; set; }
        public string InvestorID { get; set; }
    }
}
