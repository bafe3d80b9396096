// Stand-in for the CTP managed trading API (Ctp.Core): a field record as the API passes it; public fields like the vendor's.
namespace Ctp.Core
{
    public class ExecOrderData
    {
        public sbyte ActionType;
        public string ExchangeID;
        public string ExecOrderRef;
        public string ExecOrderSysID;
        public sbyte ExecResult;
        public int FrontID;
        public sbyte HedgeFlag;
        public string InsertDate;
        public string InsertTime;
        public string InstrumentID;
        public sbyte OrderSubmitStatus;
        public sbyte PosiDirection;
        public int RequestID;
        public int SessionID;
        public string StatusMsg;
        public int Volume;
    }
}
