// Stand-in for the CTP managed trading API (Ctp.Core): a field record as the API passes it; public fields like the vendor's.
namespace Ctp.Core
{
    public class FromFutureToBankByFutureRequestData
    {
        public string AccountID;
        public string BankAccount;
        public string BankBranchID;
        public string BankID;
        public string BankPassWord;
        public string BrokerBranchID;
        public string BrokerID;
        public string CurrencyID;
        public string Password;
        public int RequestID;
        public int SessionID;
        public double TradeAmount;
        public string TradeCode;
        public string UserID;
    }
}
