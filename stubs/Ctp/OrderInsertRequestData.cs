// Stand-in for the CTP managed trading API (Ctp.Core): a field record as the API passes it; public fields like the vendor's.
namespace Ctp.Core
{
    public class OrderInsertRequestData
    {
        public string BrokerID;
        public sbyte CombHedgeFlag;
        public sbyte CombOffsetFlag;
        public sbyte ContingentCondition;
        public sbyte Direction;
        public string ExchangeID;
        public sbyte ForceCloseReason;
        public string InstrumentID;
        public string InvestorID;
        public int IsAutoSuspend;
        public double LimitPrice;
        public int MinVolume;
        public sbyte OrderPriceType;
        public string OrderRef;
        public int RequestID;
        public sbyte TimeCondition;
        public int VolumeCondition;
        public int VolumeTotalOriginal;
    }
}
