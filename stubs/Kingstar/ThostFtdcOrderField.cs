// Part of the Kingstar stand-in (the KSFT trading API wrapper, namespace KSFT): an order as the counter reports it.
namespace KSFT
{
    /// <summary>
    /// Fewer fields than the real order report, which also has OrderSubmitStatus and VolumeTotal.
    /// </summary>
    public class ThostFtdcOrderField
    {
        public string InvestorID { get; set; }
        public string InstrumentID { get; set; }
        public string ExchangeID { get; set; }
        public string OrderRef { get; set; }
        public string OrderSysID { get; set; } = string.Empty;
        public int FrontID { get; set; }
        public int SessionID { get; set; }
        public char Direction { get; set; }
        public string CombOffsetFlag { get; set; }
        public string CombHedgeFlag { get; set; }
        public char OrderPriceType { get; set; }
        public double LimitPrice { get; set; }
        public int VolumeTotalOriginal { get; set; }
        public int VolumeTraded { get; set; }
        public char OrderStatus { get; set; }
        public string InsertDate { get; set; }
        public string InsertTime { get; set; }
        public string StatusMsg { get; set; }

        public ThostFtdcOrderField Copy() { return (ThostFtdcOrderField)MemberwiseClone(); }
    }
}
