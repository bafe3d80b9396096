// Stand-in for Femas.UstpFtdcInputExecOrderField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcInputExecOrderField
    {
        public string BrokerID { get; set; }
        public EnumDeliveryFlagType DeliveryFlag { get; set; }
        public string ExchangeID { get; set; }
        public EnumHedgeFlagType HedgeFlag { get; set; }
        public string InstrumentID { get; set; }
        public string InvestorID { get; set; }
        public EnumOffsetFlagType OffsetFlag { get; set; }
        public EnumOrderTypeType OrderType { get; set; }
        public string UserID { get; set; }
        public string UserOrderLocalID { get; set; }
        public int Volume { get; set; }
    }
}
