namespace Flight.Product
{
    /// <summary>
    /// A conditional order's valid days, counted as CondiOrderData.GetValidDay counts them.
    /// </summary>
    public enum ValidDaysHelper
    {
        /// <summary>
        /// 当前交易日有效
        /// </summary>
        ValidDaySingle = 1,
    }
}
