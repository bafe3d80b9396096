// Part of the XOne stand-in (the XOne trading API wrapper, namespace XOneWrap): an order as the counter reports it.
namespace XOneWrap
{
    public class ThostFtdcOrderField
    {
        public string InvestorID { get; set; }
        public string InstrumentID { get; set; }
        public string ExchangeID { get; set; }
        public string OrderRef { get; set; }
        public string OrderSysID { get; set; } = string.Empty;
        public int FrontID { get; set; }
        public int SessionID { get; set; }
        public EnumDirectionType Direction { get; set; }
        public string CombOffsetFlag { get; set; }
        public string CombHedgeFlag { get; set; }
        public EnumOrderPriceTypeType OrderPriceType { get; set; }
        public double LimitPrice { get; set; }
        public int VolumeTotalOriginal { get; set; }
        public int VolumeTraded { get; set; }
        public EnumOrderStatusType OrderStatus { get; set; }
        public EnumOrderSubmitStatusType OrderSubmitStatus { get; set; }
        public string InsertDate { get; set; }
        public string InsertTime { get; set; }
        public string StatusMsg { get; set; }

        public ThostFtdcOrderField Copy() { return (ThostFtdcOrderField)MemberwiseClone(); }
    }
}
