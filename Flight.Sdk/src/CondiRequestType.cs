namespace Flight.Sdk
{
    /// <summary>
    /// 条件单请求方式
    /// </summary>
    public enum CondiRequestType
    {
        /// <summary>
        /// 行情站
        /// </summary>
        QuoteStation = 0,
        /// <summary>
        /// The meaning of TransMid and SDK is not defined here; only QuoteStation has a
        /// description.
        /// </summary>
        TransMid = 1,
        SDK = 2
    }
}
