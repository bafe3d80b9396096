// Stand-in for Femas.UstpFtdcRspInvestorPositionField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcRspInvestorPositionField
    {
        public EnumDirectionType Direction { get; set; }
        public string ExchangeID { get; set; }
        public int FrozenClosingPosition { get; set; }
        public EnumHedgeFlagType HedgeFlag { get; set; }
        public string InstrumentID { get; set; }
        public int Position { get; set; }
        public double PositionCostByDeal { get; set; }
        public double PositionCostBySettl { get; set; }
        public double PositionProfitBySettl { get; set; }
        public int TASPosition { get; set; }
        public double TASPositionCost { get; set; }
        public int TodayPositionRemain { get; set; }
        public double UsedMargin { get; set; }
    }
}
