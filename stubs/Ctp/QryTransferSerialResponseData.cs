// Stand-in for the CTP managed trading API (Ctp.Core): a field record as the API passes it; public fields like the vendor's.
namespace Ctp.Core
{
    public class QryTransferSerialResponseData
    {
        public string BankAccount;
        public string BankID;
        public int ErrorID;
        public string ErrorMsg;
        public int PlateSerial;
        public double TradeAmount;
        public string TradeCode;
        public string TradeDate;
        public string TradeTime;
    }
}
