// Stand-in for Femas.UstpFtdcInvestorFeeField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcInvestorFeeField
    {
        public string ExchangeID { get; set; }
        public string InstrumentID { get; set; }
        public double OTFeeAmt { get; set; }
        public double OTFeeRate { get; set; }
        public double OffsetFeeAmt { get; set; }
        public double OffsetFeeRate { get; set; }
        public double OpenFeeAmt { get; set; }
        public double OpenFeeRate { get; set; }
    }
}
