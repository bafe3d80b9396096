// Stand-in for Femas.UstpFtdcRspInvestorAccountField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcRspInvestorAccountField
    {
        public string AccountID { get; set; }
        public double Available { get; set; }
        public double Balance { get; set; }
        public double CloseProfit { get; set; }
        public string Currency { get; set; }
        public double CurrencyPledgeIn { get; set; }
        public double CurrencyPledgeOut { get; set; }
        public double Deposit { get; set; }
        public double Fee { get; set; }
        public double FrozenFee { get; set; }
        public double FrozenMargin { get; set; }
        public double FrozenMoney { get; set; }
        public double Margin { get; set; }
        public double PositionProfit { get; set; }
        public double PreBalance { get; set; }
        public double Premium { get; set; }
        public double Withdraw { get; set; }
        public double WithdrawAllowed { get; set; }
    }
}
