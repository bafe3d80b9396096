/*
 * Runs a ghost iceberg in which each child order gets a random lot count, capped by HandsUpLimit
 * and the remaining volume, at the configured fixed price. IsCanExecute, under a lock, decides
 * whether the next child may go from how much of LastOrderInfo has filled or how long ago
 * LastOrderTime was. A passing check clears LastOrderInfo, so one recorded order releases at most
 * one child.
 */
using Flight.Base;
using System;

namespace Flight.BusinessModule
{
    /// <summary>
    ///  GhostOrderSplitting(幽灵冰山)智能交易
    /// </summary>
    public class GhostOrderSplittingStrategy : BaseSmartStrategy
    {
        /// <summary>
        /// GhostOrderSplitting(幽灵冰山)智能交易 配置
        /// </summary>
        public GhostOrderSplittingConfig GhostOrderSplittingConfig { get; set; }
        /// <summary>
        /// 锁
        /// </summary>
        private readonly object lockhelper = new object();
        /// <summary>
        /// 构造GhostOrderSplitting(幽灵冰山)智能交易策略.
        /// </summary>
        /// <param name="baseSmartTradeConfig"></param>
        public GhostOrderSplittingStrategy(BaseSmartTradeConfig baseSmartTradeConfig) : base(baseSmartTradeConfig)
        {
            // Requires a GhostOrderSplittingConfig; any other config type leaves this property
            // null, and later members fail on it.
            GhostOrderSplittingConfig = baseSmartTradeConfig as GhostOrderSplittingConfig;
            SmartTradeType = Flight.BusinessModule.SmartTradeType.GhostOrderSplitting;
        }
        /// <summary>
        /// 获取委托手数极其价格
        /// </summary>
        /// <param name="volume">委托手数</param>
        /// <param name="price">委托价格</param>
        /// <returns>返回True 或者 False </returns>
        public override bool GetOrderHandsAndPrice(out int volume, out double price)
        {
            // The lower bound passed is fixed at 1, so HandsUpLimit alone sets the spread of child
            // sizes.
            volume = GetRandomHand(1, GhostOrderSplittingConfig.HandsUpLimit);
            // Caps the random size at what is left, e.g. a draw of 6 with 4 remaining sends 4.
            volume = LeftVolume > volume ? volume : LeftVolume;
            price = GhostOrderSplittingConfig.Price;
            // Returns true unconditionally; no quote lookup is involved in sizing or pricing.
            return true;
        }


        /// <summary>
        /// 获取策略执行条件 点检查看swich 只做配置策略过滤检查.
        /// </summary>
        public override bool IsCanExecute
        {
            get
            {
                lock (lockhelper)
                {
                    if (LastOrderInfo == null)
                    {
                        return false;
                    }
                    bool ret = false;
                    switch (GhostOrderSplittingConfig.TransactionType)
                    {
                        case TransactionType.CompleteTransaction:
                            // Complete mode counts the order done when nothing remains unfilled,
                            // e.g. Quantity 5 with Filled 5.
                            ret = LastOrderInfo.Quantity - LastOrderInfo.Filled == 0;
                            if (!ret)
                                CheckLastOrderInfoStatus();
                            break;

                        case TransactionType.PartialTransaction:
                            ret = LastOrderInfo.Filled > 0;
                            if (!ret)
                                CheckLastOrderInfoStatus();
                            break;

                        case TransactionType.RatioTransaction:
                            // Example: Quantity 10 and Ratio 25 need ceil(2.5) = 3 filled lots.
                            ret = LastOrderInfo.Filled >= Math.Ceiling(LastOrderInfo.Quantity * 0.01 * GhostOrderSplittingConfig.Ratio);
                            if (!ret)
                                CheckLastOrderInfoStatus();
                            break;

                        case TransactionType.TransactionInterval:
                            ret = (DateTime.Now - LastOrderTime).TotalSeconds > GhostOrderSplittingConfig.TimeInterval;
                            break;

                        case TransactionType.RatioOrIntervalTransaction:
                            // Either enough elapsed time or enough fill releases the next child,
                            // whichever comes first.
                            ret = (DateTime.Now - LastOrderTime).TotalSeconds > GhostOrderSplittingConfig.TimeInterval ||
                                LastOrderInfo.Filled >= Math.Ceiling(LastOrderInfo.Quantity * 0.01 * GhostOrderSplittingConfig.Ratio);
                            break;

                        default:
                            break;
                    }
                    // Clearing here makes the next call return false until a new LastOrderInfo is
                    // recorded.
                    if (ret)
                    {
                        LastOrderInfo = null;
                    }
                    return ret;
                }
            }
        }

        public override string GetStrategyConfigString()
        {
            // Joins HandsUpLimit, the order command's description and the transaction-type text,
            // comma-separated in that order.
            return $"{GhostOrderSplittingConfig.HandsUpLimit.ToString()},{GhostOrderSplittingConfig.OrderCommand.GetEnumDescription()},{ GetTransactionTypeString(GhostOrderSplittingConfig.TransactionType, GhostOrderSplittingConfig.Ratio, GhostOrderSplittingConfig.TimeInterval)}";
        }
    }
}
