// Stand-in for the CTP managed trading API (Ctp.Core): a field record as the API passes it; public fields like the vendor's.
namespace Ctp.Core
{
    public class QryAccountResponseData
    {
        public string AccountID;
        public double Available;
        public double Balance;
        public double CashIn;
        public double CloseProfit;
        public double Commission;
        public double CurrMargin;
        public string CurrencyID;
        public double Deposit;
        public double FrozenCash;
        public double FrozenCommission;
        public double FrozenMargin;
        public double FundMortgageAvailable;
        public double FundMortgageIn;
        public double FundMortgageOut;
        public double MortgageableFund;
        public double PositionProfit;
        public double PreBalance;
        public double Withdraw;
        public double WithdrawQuota;
    }
}
