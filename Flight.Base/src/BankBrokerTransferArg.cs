/*
 * Carries one bank–broker transfer request: the bank, its account and password, the fund password,
 * the amount and the broker account.
 */
namespace Flight.Base
{
    /// <summary>
    /// 银期转账参数
    /// </summary>
    public class BankBrokerTransferArg
    {
        public string BankID { get; set; }

        public string BankAccount { get; set; }

        public string BankPassword { get; set; }

        /// <summary>
        /// 资金密码
        /// </summary>
        public string FundPassword { get; set; }

        public double TradeAmount { get; set; }

        public BrokerAccount BrokerAccount { get; set; }
    }
}
