// Stand-in for Femas.UstpFtdcOrderField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcOrderField
    {
        public string ActionDay { get; set; }
        public EnumDirectionType Direction { get; set; }
        public string ExchangeID { get; set; }
        public int FrontID { get; set; }
        public EnumHedgeFlagType HedgeFlag { get; set; }
        public string InsertTime { get; set; }
        public string InstrumentID { get; set; }
        public double LimitPrice { get; set; }
        public EnumOffsetFlagType OffsetFlag { get; set; }
        public EnumOrderPriceTypeType OrderPriceType { get; set; }
        public EnumOrderStatusType OrderStatus { get; set; }
        public string OrderSysID { get; set; }
        public int SessionID { get; set; }
        public EnumTimeConditionType TimeCondition { get; set; }
        public string TradingDay { get; set; }
        public string UserOrderLocalID { get; set; }
        public int Volume { get; set; }
        public EnumVolumeConditionType VolumeCondition { get; set; }
        public int VolumeTraded { get; set; }

        /// <summary>The investor the counter keeps the record for.</summary>
        internal string Investor { get; set; }
    }
}
