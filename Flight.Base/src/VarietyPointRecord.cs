namespace Flight.Base
{
    /// <summary>
    /// 品种设置记录
    /// </summary>
    public class VarietyPointRecord
    {
        /// <summary>
        /// 交易所
        /// </summary>
        public string Exchange { get; set; }

        /// <summary>
        /// 品种
        /// </summary>
        public string Variety { get; set; }

        /// <summary>
        /// 设置值
        /// </summary>
        public string Value { get; set; }
    }
}
