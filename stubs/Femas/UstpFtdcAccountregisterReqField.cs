// Stand-in for Femas.UstpFtdcAccountregisterReqField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcAccountregisterReqField
    {
        public string BankID { get; set; }
        public string BrokerID { get; set; }
        public string InvestorID { get; set; }
        public string UserID { get; set; }
    }
}
