// Stand-in for Femas.UstpFtdcInputSettlementInfoConfirmField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcInputSettlementInfoConfirmField
    {
        public string BrokerID { get; set; }
        public string InvestorID { get; set; }
    }
}
