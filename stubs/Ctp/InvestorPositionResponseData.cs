// Stand-in for the CTP managed trading API (Ctp.Core): a field record as the API passes it; public fields like the vendor's.
namespace Ctp.Core
{
    public class InvestorPositionResponseData
    {
        public int AbandonFrozen;
        public string ExchangeID;
        public sbyte HedgeFlag;
        public string InstrumentID;
        public int LongFrozen;
        public double OpenCost;
        public sbyte PosiDirection;
        public int Position;
        public double PositionCost;
        public double PositionCostOffset;
        public double PositionProfit;
        public int ShortFrozen;
        public int StrikeFrozen;
        public int TasPosition;
        public double TasPositionCost;
        public int TodayPosition;
        public double UseMargin;
    }
}
