// Stand-in for the CTP managed trading API (Ctp.Core): a field record as the API passes it; public fields like the vendor's.
namespace Ctp.Core
{
    public class InputExecOrderReq
    {
        public sbyte ActionType;
        public string BrokerID;
        public sbyte CloseFlag;
        public string ExchangeID;
        public string ExecOrderRef;
        public sbyte HedgeFlag;
        public string InstrumentID;
        public string InvestorID;
        public sbyte OffsetFlag;
        public sbyte PosiDirection;
        public int RequestID;
        public sbyte ReservePositionFlag;
        public string UserID;
        public int Volume;
    }
}
