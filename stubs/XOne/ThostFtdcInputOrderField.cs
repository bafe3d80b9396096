// Part of the XOne stand-in (the XOne trading API wrapper, namespace XOneWrap): an order request.
namespace XOneWrap
{
    public class ThostFtdcInputOrderField
    {
        public string BrokerID { get; set; }
        public string InvestorID { get; set; }
        public string InstrumentID { get; set; }
        public string ExchangeID { get; set; }
        public string OrderRef { get; set; }
        public EnumDirectionType Direction { get; set; }
        public string CombOffsetFlag { get; set; }
        public string CombHedgeFlag { get; set; }
        public EnumOrderPriceTypeType OrderPriceType { get; set; }
        public double LimitPrice { get; set; }
        public int VolumeTotalOriginal { get; set; }
    }
}
