// Part of the Kingstar stand-in (the KSFT market-data API wrapper, namespace KSFT): a depth-market tick.
namespace KSFT
{
    /// <summary>
    /// Fewer fields than the real tick, which also carries UpdateTime, OpenPrice, HighestPrice,
    /// LowestPrice and Turnover.
    /// </summary>
    public class ThostFtdcDepthMarketDataField
    {
        public string InstrumentID { get; set; }
        public double LastPrice { get; set; }
        public double PreSettlementPrice { get; set; }
        public double PreClosePrice { get; set; }
        public double PreOpenInterest { get; set; }
        public double OpenInterest { get; set; }
        public double SettlementPrice { get; set; }
        public double UpperLimitPrice { get; set; }
        public double LowerLimitPrice { get; set; }
        public int Volume { get; set; }
        public double BidPrice1 { get; set; }
        public int BidVolume1 { get; set; }
        public double BidPrice2 { get; set; }
        public int BidVolume2 { get; set; }
        public double BidPrice3 { get; set; }
        public int BidVolume3 { get; set; }
        public double BidPrice4 { get; set; }
        public int BidVolume4 { get; set; }
        public double BidPrice5 { get; set; }
        public int BidVolume5 { get; set; }
        public double AskPrice1 { get; set; }
        public int AskVolume1 { get; set; }
        public double AskPrice2 { get; set; }
        public int AskVolume2 { get; set; }
        public double AskPrice3 { get; set; }
        public int AskVolume3 { get; set; }
        public double AskPrice4 { get; set; }
        public int AskVolume4 { get; set; }
        public double AskPrice5 { get; set; }
        public int AskVolume5 { get; set; }
    }
}
