// Stand-in for the CTP managed trading API (Ctp.Core): one instrument the in-memory broker lists,
// with the price its fill rule uses and its margin and commission rates.
namespace Ctp.Core
{
    public class CtpInstrument
    {
        public string InstrumentID;
        public string InstrumentName;
        public string ExchangeID;
        /// <summary>'1' futures, '2' options.</summary>
        public sbyte ProductClass = (sbyte)'1';
        public int VolumeMultiple = 10;
        public double PriceTick = 1;
        /// <summary>Orders fill at this price: a buy limit at or above it, a sell limit at or below it, any market order.</summary>
        public double LastPrice;
        public double MarginRatio = 0.1;
        public double OpenRatioByMoney = 0.0001;
        public double OpenRatioByVolume;
        public double CloseRatioByMoney = 0.0001;
        public double CloseRatioByVolume;
        public double CloseTodayRatioByMoney = 0.0001;
        public double CloseTodayRatioByVolume;
    }
}
