// Stand-in for the CTP managed trading API (Ctp.Core): a field record as the API passes it; public fields like the vendor's.
namespace Ctp.Core
{
    public class InputExecOrderRspData
    {
        public sbyte ActionType;
        public string ExchangeID;
        public string ExecOrderRef;
        public sbyte HedgeFlag;
        public string InstrumentID;
        public sbyte PosiDirection;
        public int Volume;
    }
}
