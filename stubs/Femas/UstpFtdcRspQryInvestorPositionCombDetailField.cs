// Stand-in for Femas.UstpFtdcRspQryInvestorPositionCombDetailField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcRspQryInvestorPositionCombDetailField
    {
        public string CombInstrumentID { get; set; }
        public int CombPosition { get; set; }
        public string LegID { get; set; }
        public EnumDirectionType Direction { get; set; }
        public string InstrumentID { get; set; }
        public string TradeID { get; set; }
        public string ExchangeID { get; set; }
        public double CombUsedMargin { get; set; }
        public string OpenDate { get; set; }
        public EnumHedgeFlagType HedgeFlag { get; set; }
    }
}
