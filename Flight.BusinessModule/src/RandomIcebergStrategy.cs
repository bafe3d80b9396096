/*
 * Splits an order into child orders of random size between HandsDownLimit and HandsUpLimit, at the
 * configured fixed price. IsCanExecute, under a lock, releases the next child based on the fill,
 * status or age of LastOrderInfo according to the configured TransactionType. It clears
 * LastOrderInfo once the check passes, so one recorded order yields at most one further child.
 */
using Flight.Base;
using Jalsavan.Sdk;
using System;

namespace Flight.BusinessModule
{

    /// <summary>
    /// 随机冰山智能交易
    /// </summary>
    public class RandomIcebergStrategy : BaseSmartStrategy
    {
        /// <summary>
        /// 随机冰山配置
        /// </summary>
        public RandomIcebergConfig RandomIcebergConfig { get; set; }
        /// <summary>
        /// 锁
        /// </summary>
        private readonly object lockhelper = new object();
        /// <summary>
        /// 构造随机冰山智能交易策略.
        /// </summary>
        /// <param name="baseSmartTradeConfig"></param>
        public RandomIcebergStrategy(BaseSmartTradeConfig baseSmartTradeConfig) : base(baseSmartTradeConfig)
        {
            // Requires a RandomIcebergConfig; any other type leaves this property null, and later
            // members throw when they read it.
            RandomIcebergConfig = baseSmartTradeConfig as RandomIcebergConfig;
            SmartTradeType = Flight.BusinessModule.SmartTradeType.RandomIceberg;
        }
        /// <summary>
        /// 获取委托手数极其价格
        /// </summary>
        /// <param name="volume">委托手数</param>
        /// <param name="price">委托价格</param>
        /// <returns>返回True 或者 False </returns>
        public override bool GetOrderHandsAndPrice(out int volume, out double price)
        {
            var hand = GetRandomHand(RandomIcebergConfig.HandsDownLimit, RandomIcebergConfig.HandsUpLimit);
            // The final child is trimmed to the remainder, e.g. a draw of 8 with 3 left sends 3.
            volume = LeftVolume > hand ? hand : LeftVolume;
            price = RandomIcebergConfig.Price;
            // Returns true unconditionally, since sizing uses no quote lookup.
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
                    // Returning false with no recorded order keeps the strategy waiting until a
                    // new order is recorded.
                    if (LastOrderInfo == null)
                    {
                        return false;
                    }
                    bool ret = false;
                    switch (RandomIcebergConfig.TransactionType)
                    {
                        case TransactionType.CompleteTransaction:
                            // Unlike the other iceberg strategies, complete mode here relies on
                            // the order's status being AllDealed rather than comparing Filled with
                            // Quantity.
                            ret = LastOrderInfo.Status == OrderStatus.AllDealed;
                            if (!ret)
                                CheckLastOrderInfoStatus();
                            break;

                        case TransactionType.PartialTransaction:
                            ret = LastOrderInfo.Filled > 0;
                            if (!ret)
                                CheckLastOrderInfoStatus();
                            break;

                        case TransactionType.RatioTransaction:
                            // Example: Quantity 9 and Ratio 40 need ceil(3.6) = 4 filled lots.
                            ret = LastOrderInfo.Filled >= Math.Ceiling(LastOrderInfo.Quantity * 0.01 * RandomIcebergConfig.Ratio);
                            if (!ret)
                                CheckLastOrderInfoStatus();
                            break;

                        case TransactionType.TransactionInterval:
                            // Time-based modes do not call CheckLastOrderInfoStatus; only the
                            // fill-based modes do, and only when their condition fails.
                            ret = (DateTime.Now - LastOrderTime).TotalSeconds > RandomIcebergConfig.TimeInterval;
                            break;

                        case TransactionType.RatioOrIntervalTransaction:
                            ret = (DateTime.Now - LastOrderTime).TotalSeconds > RandomIcebergConfig.TimeInterval ||
                                LastOrderInfo.Filled >= Math.Ceiling(LastOrderInfo.Quantity * 0.01 * RandomIcebergConfig.Ratio);
                            break;

                        default:
                            // Any other transaction type leaves ret false and blocks further
                            // children.
                            break;
                    }
                    if (ret)
                    {
                        LastOrderInfo = null;
                    }
                    return ret;
                }
            }
        }
        /// <summary>
        ///  获取执行拆分时候的策略配置的字符串 
        /// </summary>
        /// <returns></returns>
        public override string GetStrategyConfigString()
        {
            // Joins the upper limit, the lower limit, the order command's description and the
            // transaction-type text, in that order.
            return $"{RandomIcebergConfig.HandsUpLimit.ToString()},{RandomIcebergConfig.HandsDownLimit.ToString()},{RandomIcebergConfig.OrderCommand.GetEnumDescription()},{GetTransactionTypeString(RandomIcebergConfig.TransactionType, RandomIcebergConfig.Ratio, RandomIcebergConfig.TimeInterval)}";
        }
    }
}
