// Part of the XOne stand-in (the XOne trading API wrapper, namespace XOneWrap): an instrument.
namespace XOneWrap
{
    public class ThostFtdcInstrumentField
    {
        public string InstrumentID { get; set; }
        public string InstrumentName { get; set; }
        public string ExchangeID { get; set; }
        public EnumProductClassType ProductClass { get; set; }
        public int VolumeMultiple { get; set; }
        public double PriceTick { get; set; }
        public string ExpireDate { get; set; }
        public int MaxLimitOrderVolume { get; set; }
        public int MinLimitOrderVolume { get; set; }
        public double LongMarginRatio { get; set; }
        public double ShortMarginRatio { get; set; }
    }
}
