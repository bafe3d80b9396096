// Stand-in for the CTP managed trading API (Ctp.Core): a field record as the API passes it; public fields like the vendor's.
namespace Ctp.Core
{
    public class RtnTradeResponseData
    {
        public sbyte Direction;
        public string ExchangeID;
        public sbyte HedgeFlag;
        public string InstrumentID;
        public string InvestorID;
        public sbyte OffsetFlag;
        public string OrderSysID;
        public double Price;
        public string TradeID;
        public string TradeTime;
        public sbyte TradeType;
        public string TradingDay;
        public int Volume;
    }
}
