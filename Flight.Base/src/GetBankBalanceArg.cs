/*
 * Carries a bank balance query: bank ID, bank account and password, fund password, and the broker
 * account.
 */
namespace Flight.Base
{
    /// <summary>
    /// 查询银行余额参数
    /// </summary>
    public class GetBankBalanceArg
    {
        public string BankID { get; set; }

        public string BankAccount { get; set; }

        public string BankPassword { get; set; }

        /// <summary>
        /// 资金密码
        /// </summary>
        public string FundPassword { get; set; }

        public BrokerAccount BrokerAccount { get; set; }
    }
}
