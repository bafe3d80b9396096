/*
 * Sizes each child order of an iceberg as a percentage of the opposite side's best-level volume,
 * and gates each new child on how the previous one fared. GetOrderHandsAndPrice reads the current
 * quote and takes CPTRatio percent of the ask size for buys or the bid size for sells. It caps
 * that at LeftVolume and uses the configured fixed price. IsCanExecute, under a lock, tests
 * LastOrderInfo against the configured TransactionType and clears it once the condition holds, so
 * each recorded order lets at most one further child through.
 */
using Flight.Base;
using Flight.Quote;
using Privotec.Util;
using System;


namespace Flight.BusinessModule
{
    /// <summary>
    /// 高效冰山策略
    /// </summary>
    public class EffcientIcebergStrategy : BaseSmartStrategy
    {
        /// <summary>
        /// 高效冰山策略配置
        /// </summary>
        public EffcientIcebergConfig EffcientIcebergConfig { get; set; }
        /// <summary>
        /// 锁对象
        /// </summary>
        private readonly object lockhelper = new object();
        /// <summary>
        /// 构造函数初始化，主要赋值相关的交易配置
        /// </summary>
        /// <param name="baseSmartTradeConfig"></param>
        public EffcientIcebergStrategy(BaseSmartTradeConfig baseSmartTradeConfig) : base(baseSmartTradeConfig)
        {
            // The config passed in must be an EffcientIcebergConfig; with any other type the as
            // cast leaves this property null, and every later member that reads it throws.
            EffcientIcebergConfig = baseSmartTradeConfig as EffcientIcebergConfig;
            SmartTradeType = Flight.BusinessModule.SmartTradeType.EffcientIceberg;
        }

        /// <summary>
        /// 获取委托手数极其价格
        /// </summary>
        /// <param name="volume">委托手数</param>
        /// <param name="price">委托价格</param>
        /// <returns>返回True 或者 False </returns>
        public override bool GetOrderHandsAndPrice(out int volume, out double price)
        {
            volume = 0;
            price = 0;
            try
            {
                QuoteInfo quoteInfo;
                if (QuoteManager.Instance.GetQuoteInfo(EffcientIcebergConfig.Symbol, out quoteInfo))
                {
                    if (EffcientIcebergConfig.OrderSide == OrderSide.Buy)
                    {
                        // Example: AskVolume1 37 and CPTRatio 30 give 37 * 0.3 = 11.1, rounded up
                        // to 12 lots; the ceiling keeps any nonzero ratio of a nonzero queue at
                        // one lot or more.
                        volume = (int)Math.Ceiling(quoteInfo.AskVolume1 * 0.01 * EffcientIcebergConfig.CPTRatio);
                    }
                    else
                    {
                        volume = (int)Math.Ceiling(quoteInfo.BidVolume1 * 0.01 * EffcientIcebergConfig.CPTRatio);
                    }
                }
                else
                {
                    // A missing quote is thrown here and turned by the catch below into a logged
                    // false, with volume and price left at 0.
                    throw new Exception(EffcientIcebergConfig.Symbol + ",Get GetQuoteInfo Falied ");
                }
                // Clamping to LeftVolume keeps the last child from overshooting the remaining
                // quantity, e.g. 12 computed with 5 left sends 5.
                volume = LeftVolume > volume ? volume : LeftVolume;
                price = EffcientIcebergConfig.Price;
                return true;
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "EffcientIcebergStrategy Exception", ex.ToString() ?? "");
                return false;
            }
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
                    // With no recorded previous order nothing is allowed; the branch below clears
                    // this field after a pass, so the next child waits until a new order is
                    // recorded.
                    if (LastOrderInfo == null)
                    {
                        return false;
                    }
                    bool ret = false;
                    switch (EffcientIcebergConfig.TransactionType)
                    {
                        case TransactionType.CompleteTransaction:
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
                            // Example: Quantity 7 and Ratio 50 need ceil(3.5) = 4 filled lots
                            // before the next child.
                            ret = LastOrderInfo.Filled >= Math.Ceiling(LastOrderInfo.Quantity * 0.01 * EffcientIcebergConfig.Ratio);
                            if (!ret)
                                CheckLastOrderInfoStatus();
                            break;

                        case TransactionType.TransactionInterval:
                            // Interval modes go only by time since LastOrderTime and skip the
                            // status check that the fill-based modes run when they fail.
                            ret = (DateTime.Now - LastOrderTime).TotalSeconds > EffcientIcebergConfig.TimeInterval;
                            break;

                        case TransactionType.RatioOrIntervalTransaction:
                            ret = (DateTime.Now - LastOrderTime).TotalSeconds > EffcientIcebergConfig.TimeInterval ||
                                LastOrderInfo.Filled >= Math.Ceiling(LastOrderInfo.Quantity * 0.01 * EffcientIcebergConfig.Ratio);
                            break;

                        // Any other transaction type leaves ret false, so no further child is
                        // released.
                        default:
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
        /// 获取执行拆分时候的策略配置的字符串 
        /// </summary>
        /// <returns></returns>
        public override string  GetStrategyConfigString()
        {
            // Joins CPTRatio, the order command's enum description and the transaction-type text
            // in that fixed comma-separated order.
            return $"{EffcientIcebergConfig.CPTRatio.ToString()},{EffcientIcebergConfig.OrderCommand.GetEnumDescription()},{GetTransactionTypeString(EffcientIcebergConfig.TransactionType, EffcientIcebergConfig.Ratio, EffcientIcebergConfig.TimeInterval)}";
        }
    }
}
