// Stand-in for Femas.UstpFtdcInvestorMarginField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcInvestorMarginField
    {
        public string ExchangeID { get; set; }
        public string InstrumentID { get; set; }
        public double LongMarginAmt { get; set; }
        public double LongMarginRate { get; set; }
        public double ShortMarginAmt { get; set; }
        public double ShortMarginRate { get; set; }
    }
}
