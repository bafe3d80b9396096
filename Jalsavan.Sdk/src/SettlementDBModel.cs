namespace Jalsavan.Sdk
{
    /// <summary>
    /// Row of the five Content tables. Content is ciphertext after Insert and the single-date
    /// Query, and plaintext after the range Query.
    /// </summary>
    public class SettlementDBModel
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
        /// 业务日期
        /// </summary>
        public string Date { get; set; }

        /// <summary>
        /// 表示
        /// </summary>
        public string Content { get; set; }
    }
}
