// Part of the XOne stand-in (the XOne trading API wrapper, namespace XOneWrap): a cancel request, naming the order by its exchange order number.
namespace XOneWrap
{
    public class ThostFtdcInputOrderActionField
    {
        public string BrokerID { get; set; }
        public string InvestorID { get; set; }
        public string OrderSysID { get; set; }
        public string ExchangeID { get; set; }
        public string InstrumentID { get; set; }
    }
}
