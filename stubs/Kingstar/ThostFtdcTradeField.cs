// Part of the Kingstar stand-in (the KSFT trading API wrapper, namespace KSFT): a fill.
namespace KSFT
{
    public class ThostFtdcTradeField
    {
        public string InvestorID { get; set; }
        public string TradeID { get; set; }
        public string InstrumentID { get; set; }
        public string ExchangeID { get; set; }
        public string OrderRef { get; set; }
        public string OrderSysID { get; set; }
        public char Direction { get; set; }
        public string OffsetFlag { get; set; }
        public string HedgeFlag { get; set; }
        public double Price { get; set; }
        public int Volume { get; set; }
        public string TradeDate { get; set; }
        public string TradeTime { get; set; }
    }
}
