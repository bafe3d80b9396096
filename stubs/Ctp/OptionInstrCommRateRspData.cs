// Stand-in for the CTP managed trading API (Ctp.Core): a field record as the API passes it; public fields like the vendor's.
namespace Ctp.Core
{
    public class OptionInstrCommRateRspData
    {
        public double CloseRatioByMoney;
        public double CloseRatioByVolume;
        public double CloseTodayRatioByMoney;
        public double CloseTodayRatioByVolume;
        public string ExchangeID;
        public string InstrumentID;
        public double OpenRatioByMoney;
        public double OpenRatioByVolume;
    }
}
