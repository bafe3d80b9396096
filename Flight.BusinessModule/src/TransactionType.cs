/*
 * Lists the conditions, tied to the previous order, that the split-order controls choose from:
 * complete fill, partial fill, fill ratio, order interval, or ratio or interval. Each has
 * Description text, and the alias rows below map other control and menu names onto these five
 * values.
 */
using System.ComponentModel;

namespace Flight.BusinessModule
{
    /// <summary>
    /// Values run 0 to 4 in declaration order, and every alias below maps onto one of them, so a
    /// stored integer means the same condition whichever name produced it.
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
        RatioOrIntervalTransaction,
        // the names the iceberg and ghost-split controls and the condition menu spell, in the order of the conditions above
        [Description("全部成交")] AllTransaction = CompleteTransaction, [Description("全部成交")] AllSuccess = CompleteTransaction, [Description("全部成交")] EquityDealing = CompleteTransaction,
        /// <summary>
        /// Both aliases equal PartialTransaction, value 1.
        /// </summary>
        [Description("上一笔部分成交")] PartialSuccess = PartialTransaction, [Description("上一笔部分成交")] OptionsDealing = PartialTransaction,
        /// <summary>
        /// All four names equal RatioTransaction, value 2; Condition1 starts the numbered aliases
        /// that follow the base order.
        /// </summary>
        [Description("上一笔成交比例")] Condition1 = RatioTransaction, [Description("上一笔成交比例")] CustomizeRatio = RatioTransaction, [Description("上一笔成交比例")] PartialFailure = RatioTransaction, [Description("上一笔成交比例")] FuturesUpDealing = RatioTransaction,
        /// <summary>
        /// Value 3, so a parsed RandomTimeInterval or QueueWaitingToCancel compares equal to
        /// TransactionInterval.
        /// </summary>
        [Description("上一笔委托间隔")] Condition2 = TransactionInterval, [Description("上一笔委托间隔")] RandomTimeInterval = TransactionInterval, [Description("上一笔委托间隔")] QueueWaitingToCancel = TransactionInterval, [Description("上一笔委托间隔")] FuturesDownDealing = TransactionInterval,
        /// <summary>
        /// Value 4; ToString on it may return any of its five names, but every one carries the same
        /// Description.
        /// </summary>
        [Description("上一笔成交比例或委托间隔")] Condition3 = RatioOrIntervalTransaction, [Description("上一笔成交比例或委托间隔")] RandomRatioAndTimeInterval = RatioOrIntervalTransaction, [Description("上一笔成交比例或委托间隔")] AllSuccessOrCancel = RatioOrIntervalTransaction, [Description("上一笔成交比例或委托间隔")] FuturesDealing = RatioOrIntervalTransaction,
    }
}
