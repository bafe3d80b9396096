using System.ComponentModel;

namespace Flight.BusinessModule
{
    /// <summary>
    /// Condition that releases the next child order. The captions refer to the previous order's
    /// fill or interval.
    /// </summary>
    public enum TransactionType
    {
        /// <summary>
        /// 全部成交
        /// </summary>
        [Description("全部成交")]
        CompleteTransaction,

        /// <summary>
        /// 上一笔部分成交
        /// </summary>
        [Description("上一笔部分成交")]
        PartialTransaction,

        /// <summary>
        /// 上一笔成交比例
        /// </summary>
        [Description("上一笔成交比例")]
        RatioTransaction,

        /// <summary>
        /// 上一笔委托间隔
        /// </summary>
        [Description("上一笔委托间隔")]
        TransactionInterval,

        /// <summary>
        /// 上一笔成交比例或委托间隔
        /// </summary>
        [Description("上一笔成交比例或委托间隔")]
        RatioOrIntervalTransaction
    }
}
