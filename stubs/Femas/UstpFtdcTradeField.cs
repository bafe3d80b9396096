// Stand-in for Femas.UstpFtdcTradeField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcTradeField
    {
        public double CloseProfit { get; set; }
        public EnumDirectionType Direction { get; set; }
        public string ExchangeID { get; set; }
        public EnumHedgeFlagType HedgeFlag { get; set; }
        public string InstrumentID { get; set; }
        public EnumOffsetFlagType OffsetFlag { get; set; }
        public string OrderSysID { get; set; }
        public string TradeID { get; set; }
        public double TradePrice { get; set; }
        public string TradeTime { get; set; }
        public int TradeVolume { get; set; }
        public string TradingDay { get; set; }
        public double UsedFee { get; set; }

        /// <summary>The investor the counter keeps the record for.</summary>
        internal string Investor { get; set; }
    }
}
