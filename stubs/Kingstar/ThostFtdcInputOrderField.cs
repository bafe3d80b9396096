// Part of the Kingstar stand-in (the KSFT trading API wrapper, namespace KSFT): an order request.
namespace KSFT
{
    public class ThostFtdcInputOrderField
    {
        public string BrokerID { get; set; }
        public string InvestorID { get; set; }
        public string InstrumentID { get; set; }
        public string ExchangeID { get; set; }
        public string OrderRef { get; set; }
        public char Direction { get; set; }
        public string CombOffsetFlag { get; set; }
        public string CombHedgeFlag { get; set; }
        public char OrderPriceType { get; set; }
        public double LimitPrice { get; set; }
        public int VolumeTotalOriginal { get; set; }
    }
}
