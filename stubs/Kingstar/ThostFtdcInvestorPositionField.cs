// Part of the Kingstar stand-in (the KSFT trading API wrapper, namespace KSFT): one position side of an instrument.
namespace KSFT
{
    public class ThostFtdcInvestorPositionField
    {
        public string InstrumentID { get; set; }
        public string ExchangeID { get; set; }
        public char PosiDirection { get; set; }
        public string HedgeFlag { get; set; }
        public int Position { get; set; }
        public int TodayPosition { get; set; }
        public double OpenCost { get; set; }
        public double PositionCost { get; set; }
        public double UseMargin { get; set; }
        public double PositionProfit { get; set; }
    }
}
