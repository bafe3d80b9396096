// Stand-in for the CTP managed trading API (Ctp.Core): a field record as the API passes it; public fields like the vendor's.
namespace Ctp.Core
{
    public class InstrumentResponseData
    {
        public string CreateDate;
        public string EndDelivDate;
        public string ExchangeID;
        public string ExpireDate;
        public string InstrumentID;
        public string InstrumentName;
        public double LongMarginRatio;
        public int MaxLimitOrderVolume;
        public int MinLimitOrderVolume;
        public string OpenDate;
        public double PriceTick;
        public sbyte ProductClass;
        public double ShortMarginRatio;
        public string StartDelivDate;
        public int VolumeMultiple;
    }
}
