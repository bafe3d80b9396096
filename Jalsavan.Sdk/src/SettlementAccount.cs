namespace Jalsavan.Sdk
{
    /// <summary>
    /// One row of the AccountNew table. Property names must match the column and parameter names
    /// used by InsertAccount and QueryAccounts.
    /// </summary>
    public class SettlementAccount
    {
        /// <summary>
        /// ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 账户标识
        /// </summary>
        public string AccountKey { get; set; }

        /// <summary>
        /// 主币(币种)
        /// </summary>
        public string ZhuBi { get; set; }

        /// <summary>
        /// 账户名称
        /// </summary>
        public string AccountName { get; set; }

       

        /// <summary>
        /// 业务日期
        /// </summary>
        public string Date { get; set; }

        /// <summary>
        /// 货币名称
        /// </summary>
        public string Currency { get; set; }


    }
}
