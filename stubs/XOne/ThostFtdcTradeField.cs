// Part of the XOne stand-in (the XOne trading API wrapper, namespace XOneWrap): a fill.
namespace XOneWrap
{
    public class ThostFtdcTradeField
    {
        public string InvestorID { get; set; }
        public string TradeID { get; set; }
        public string InstrumentID { get; set; }
        public string ExchangeID { get; set; }
        public string OrderRef { get; set; }
        public string OrderSysID { get; set; }
        public EnumDirectionType Direction { get; set; }
        public string OffsetFlag { get; set; }
        public string HedgeFlag { get; set; }
        public double Price { get; set; }
        public int Volume { get; set; }
        public string TradeDate { get; set; }
        public string TradeTime { get; set; }
    }
}
