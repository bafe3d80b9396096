// Stand-in for Femas.UstpFtdcQryUserInvestorField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcQryUserInvestorField
    {
        public string BrokerID { get; set; }
        public string UserID { get; set; }
    }
}
