// Part of the XOne stand-in (the XOne trading API wrapper, namespace XOneWrap): the funds of an account.
namespace XOneWrap
{
    public class ThostFtdcTradingAccountField
    {
        public string AccountID { get; set; }
        public double PreBalance { get; set; }
        public double Deposit { get; set; }
        public double Withdraw { get; set; }
        public double CurrMargin { get; set; }
        public double FrozenMargin { get; set; }
        public double Commission { get; set; }
        public double CloseProfit { get; set; }
        public double PositionProfit { get; set; }
        public double Balance { get; set; }
        public double Available { get; set; }
    }
}
