// Stand-in for Femas.UstpFtdcInputOrderField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcInputOrderField
    {
        public EnumArbiTypeType ArbiType { get; set; }
        public string BrokerID { get; set; }
        public string ClientID { get; set; }
        public EnumDirectionType Direction { get; set; }
        public string ExchangeID { get; set; }
        public EnumForceCloseReasonType ForceCloseReason { get; set; }
        public EnumHedgeFlagType HedgeFlag { get; set; }
        public string InstrumentID { get; set; }
        public string InvestorID { get; set; }
        public int IsAutoSuspend { get; set; }
        public double LimitPrice { get; set; }
        public int MinVolume { get; set; }
        public EnumOffsetFlagType OffsetFlag { get; set; }
        public EnumOrderPriceTypeType OrderPriceType { get; set; }
        public EnumTimeConditionType TimeCondition { get; set; }
        public string UserID { get; set; }
        public string UserOrderLocalID { get; set; }
        public int Volume { get; set; }
        public EnumVolumeConditionType VolumeCondition { get; set; }
    }
}
