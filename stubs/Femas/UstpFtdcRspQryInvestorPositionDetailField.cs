// Stand-in for Femas.UstpFtdcRspQryInvestorPositionDetailField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcRspQryInvestorPositionDetailField
    {
        public int ClosePosition { get; set; }
        public double DealPrice { get; set; }
        public EnumDirectionType Direction { get; set; }
        public string ExchangeID { get; set; }
        public EnumHedgeFlagType HedgeFlag { get; set; }
        public string InstrumentID { get; set; }
        public double LegUsedMargin { get; set; }
        public string OpenDate { get; set; }
        public int Position { get; set; }
        public string TradeID { get; set; }
    }
}
