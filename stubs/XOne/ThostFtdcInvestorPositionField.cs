// Part of the XOne stand-in (the XOne trading API wrapper, namespace XOneWrap): one position side of an instrument.
namespace XOneWrap
{
    public class ThostFtdcInvestorPositionField
    {
        public string InstrumentID { get; set; }
        public string ExchangeID { get; set; }
        public EnumPosiDirectionType PosiDirection { get; set; }
        public string HedgeFlag { get; set; }
        public int Position { get; set; }
        public int TodayPosition { get; set; }
        public double OpenCost { get; set; }
        public double PositionCost { get; set; }
        public double UseMargin { get; set; }
        public double PositionProfit { get; set; }
    }
}
