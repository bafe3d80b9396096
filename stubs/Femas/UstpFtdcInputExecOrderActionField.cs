// Stand-in for Femas.UstpFtdcInputExecOrderActionField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcInputExecOrderActionField
    {
        public EnumActionFlagType ActionFlag { get; set; }
        public string BrokerID { get; set; }
        public string ExchangeID { get; set; }
        public string InstrumentID { get; set; }
        public string InvestorID { get; set; }
        public string OrderSysID { get; set; }
        public string UserID { get; set; }
        public string UserOrderLocalID { get; set; }
    }
}
