namespace Privotec.Interface
{
    /// <summary>
    /// The explicit values may be persisted, so keep them stable.
    /// </summary>
    public enum ChartLinkTypes
    {
        /// <summary>
        /// 十字线联动
        /// </summary>
        CrossLineLink = 0,

        /// <summary>
        /// 时间联动
        /// </summary>
        TimeLink = 1,
        /// <summary>
        /// 周期联动
        /// </summary>
        PeriodLink = 2,
        /// <summary>
        /// 品种联动
        /// </summary>
        SecurityLink = 3,

        /// <summary>
        /// 区间统计的时间范围联动
        /// </summary>
        TimeRangeLink = 4
    }
}
