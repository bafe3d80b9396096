// Part of the XOne stand-in (the XOne trading API wrapper, namespace XOneWrap): one opening fill still held.
namespace XOneWrap
{
    public class ThostFtdcInvestorPositionDetailField
    {
        public string InstrumentID { get; set; }
        public EnumDirectionType Direction { get; set; }
        public int CloseVolume { get; set; }
        public int Volume { get; set; }
        public string OpenDate { get; set; }
        public double OpenPrice { get; set; }
        public double CloseProfitByDate { get; set; }
        public double CloseProfitByTrade { get; set; }
        public string TradeID { get; set; }
        public string TradingDay { get; set; }
        public int TimeFirstVolume { get; set; }
        public char TradeType { get; set; }
        public int TimeFirstCloseVolume { get; set; }
    }
}
