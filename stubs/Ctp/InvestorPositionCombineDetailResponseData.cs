// Stand-in for the CTP managed trading API (Ctp.Core): a field record as the API passes it; public fields like the vendor's.
namespace Ctp.Core
{
    public class InvestorPositionCombineDetailResponseData
    {
        public string CombInstrumentID;
        public sbyte Direction;
        public string ExchangeID;
        public sbyte HedgeFlag;
        public string InstrumentID;
        public string LegID;
        public double Margin;
        public string OpenDate;
        public int TotalAmt;
        public string TradeID;
        public string TradingDay;
    }
}
