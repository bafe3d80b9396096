// Stand-in for Femas.UstpFtdcOrderActionField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcOrderActionField
    {
        public EnumActionFlagType ActionFlag { get; set; }
        public string BrokerID { get; set; }
        public string ExchangeID { get; set; }
        public string InvestorID { get; set; }
        public string OrderSysID { get; set; }
        public string UserID { get; set; }
        public string UserOrderLocalID { get; set; }
    }
}
