// Stand-in for Femas.UstpFtdcAccountFieldReqField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcAccountFieldReqField
    {
        public string AccountID { get; set; }
        public string AccountPwd1 { get; set; }
        public string BankAccount { get; set; }
        public string BankAccountPwd1 { get; set; }
        public string BankBranchID { get; set; }
        public string BankID { get; set; }
        public string BrokerBranchID { get; set; }
        public string BrokerID { get; set; }
        public string CurrencyID { get; set; }
        public string InvestorID { get; set; }
        public string TradeCode { get; set; }
        public string UserID { get; set; }
    }
}
