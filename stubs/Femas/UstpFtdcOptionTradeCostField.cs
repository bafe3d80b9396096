// Stand-in for Femas.UstpFtdcOptionTradeCostField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcOptionTradeCostField
    {
        public string ExchangeID { get; set; }
        public double FixedMargin { get; set; }
        public EnumHedgeFlagType HedgeFlag { get; set; }
        public string InstrumentID { get; set; }
        public double MiniMargin { get; set; }
        public double Premium { get; set; }
    }
}
