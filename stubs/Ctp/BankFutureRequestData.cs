// Stand-in for the CTP managed trading API (Ctp.Core): the fields that the bank and futures
// requests (transfers both ways, bank balance query) share.
namespace Ctp.Core
{
    public class BankFutureRequestData
    {
        public string AccountID;
        public string BankBranchID;
        public string BankID;
        public string BankPassWord;
        public string BrokerBranchID;
        public string BrokerID;
        public string CurrencyID;
        public string Password;
        public int RequestID;
        public int SessionID;
        public string TradeCode;
    }
}
