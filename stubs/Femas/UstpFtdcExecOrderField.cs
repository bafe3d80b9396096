// Stand-in for Femas.UstpFtdcExecOrderField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcExecOrderField
    {
        public string ExchangeID { get; set; }
        public int FrontID { get; set; }
        public EnumHedgeFlagType HedgeFlag { get; set; }
        public string InsertTime { get; set; }
        public string InstrumentID { get; set; }
        public EnumOrderStatusType OrderStatus { get; set; }
        public string OrderSysID { get; set; }
        public EnumOrderTypeType OrderType { get; set; }
        public int SessionID { get; set; }
        public string UserOrderLocalID { get; set; }
        public int Volume { get; set; }
    }
}
