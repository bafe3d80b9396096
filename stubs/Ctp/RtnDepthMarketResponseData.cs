// Stand-in for the CTP managed market-data API (Ctp.Core): a depth-market tick as the API passes it; public fields like the vendor's.
namespace Ctp.Core
{
    /// <summary>
    /// Unlike CTP's tick, no update time, turnover, open, high or low.
    /// </summary>
    public class RtnDepthMarketResponseData
    {
        public string InstrumentID;
        public double LastPrice;
        public double PreSettlementPrice;
        public double PreClosePrice;
        public double PreOpenInterest;
        public double SettlementPrice;
        public double UpperLimitPrice;
        public double LowerLimitPrice;
        public int Volume;
        public double OpenInterest;
        public double BidPrice1;
        public double BidPrice2;
        public double BidPrice3;
        public double BidPrice4;
        public double BidPrice5;
        public int BidVolume1;
        public int BidVolume2;
        public int BidVolume3;
        public int BidVolume4;
        public int BidVolume5;
        public double AskPrice1;
        public double AskPrice2;
        public double AskPrice3;
        public double AskPrice4;
        public double AskPrice5;
        public int AskVolume1;
        public int AskVolume2;
        public int AskVolume3;
        public int AskVolume4;
        public int AskVolume5;
    }
}
