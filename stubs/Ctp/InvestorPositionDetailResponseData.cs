// Stand-in for the CTP managed trading API (Ctp.Core): a field record as the API passes it; public fields like the vendor's.
namespace Ctp.Core
{
    public class InvestorPositionDetailResponseData
    {
        public double CloseProfitByDate;
        public double CloseProfitByTrade;
        public int CloseVolume;
        public sbyte Direction;
        public string ExchangeID;
        public sbyte HedgeFlag;
        public string InstrumentID;
        public string InvestorID;
        public double Margin;
        public string OpenDate;
        public double OpenPrice;
        public int TimeFirstCloseVolume;
        public int TimeFirstVolume;
        public string TradeID;
        public sbyte TradeType;
        public string TradingDay;
        public int Volume;
    }
}
