// Part of the Kingstar stand-in (the KSFT trading API wrapper, namespace KSFT): a cancel request, naming the order by its exchange order number.
namespace KSFT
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
