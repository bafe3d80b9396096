// Stand-in for Femas.UstpFtdcQryOrderField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcQryOrderField
    {
        public string BrokerID { get; set; }
        public string InvestorID { get; set; }
    }
}
