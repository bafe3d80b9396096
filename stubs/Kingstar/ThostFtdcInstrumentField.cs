// Part of the Kingstar stand-in (the KSFT trading API wrapper, namespace KSFT): an instrument.
namespace KSFT
{
    public class ThostFtdcInstrumentField
    {
        public string InstrumentID { get; set; }
        public string InstrumentName { get; set; }
        public string ExchangeID { get; set; }
        public char ProductClass { get; set; }
        public int VolumeMultiple { get; set; }
        public double PriceTick { get; set; }
        public string ExpireDate { get; set; }
        public int MaxLimitOrderVolume { get; set; }
        public int MinLimitOrderVolume { get; set; }
        public double LongMarginRatio { get; set; }
        public double ShortMarginRatio { get; set; }
    }
}
