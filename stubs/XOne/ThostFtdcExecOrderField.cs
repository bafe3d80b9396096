// Part of the XOne stand-in (the XOne trading API wrapper, namespace XOneWrap): an option exercise order (the counter takes none).
namespace XOneWrap
{
    public class ThostFtdcExecOrderField
    {
        public string ExecOrderSysID { get; set; }
        public string InstrumentID { get; set; }
        public string ExchangeID { get; set; }
        public int Volume { get; set; }
        public EnumPosiDirectionType PosiDirection { get; set; }
        public EnumActionTypeType ActionType { get; set; }
        public string InsertTime { get; set; }
        public EnumHedgeFlagType HedgeFlag { get; set; }
        public EnumOrderSubmitStatusType OrderSubmitStatus { get; set; }
        public EnumExecResultType ExecResult { get; set; }
        public string StatusMsg { get; set; }
        public int FrontID { get; set; }
        public int SessionID { get; set; }
        public string ExecOrderRef { get; set; }
    }
}
