// Stand-in for the CTP managed trading API (Ctp.Core): a field record as the API passes it; public fields like the vendor's.
namespace Ctp.Core
{
    public class RtnOrderResponseData
    {
        public string CombHedgeFlag;
        public string CombOffsetFlag;
        public sbyte Direction;
        public string ExchangeID;
        public int FrontID;
        public string InsertDate;
        public string InsertTime;
        public string InstrumentID;
        public double LimitPrice;
        public sbyte OrderPriceType;
        public string OrderRef;
        public sbyte OrderStatus;
        public sbyte OrderSubmitStatus;
        public string OrderSysID;
        public int RequestID;
        public int SessionID;
        public string StatusMsg;
        public string TradingDay;
        public int VolumeTotalOriginal;
        public int VolumeTraded;
        public string BrokerID;
        public string InvestorID;
    }
}
