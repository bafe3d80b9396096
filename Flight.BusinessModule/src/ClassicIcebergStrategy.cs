/*
 * Implements a classic iceberg strategy that releases an order in slices of at most the configured
 * hands, all at one fixed price. It decides when the next slice may go by checking how the
 * previous one fared. LastOrderInfo, LastOrderTime, LeftVolume and CheckLastOrderInfoStatus are
 * inherited. IsCanExecute reads and clears LastOrderInfo under a lock, and GetOrderHandsAndPrice
 * sizes each slice.
 */
using Flight.Base;
using Flight.Quote;
using Flight.TradeCenter;
using Privotec;
using Privotec.Api.Quotes;
using Privotec.Interface;
using System;
using System.Collections.Concurrent;

namespace Flight.BusinessModule
{
    public class ClassicIcebergStrategy : BaseSmartStrategy
    {
        public ClassicIcebergConfig ClassicIcebergConfig { get; set; }

        /// <summary>
        /// Reading this property has side effects. It returns true once the last slice meets the
        /// configured trigger, then nulls LastOrderInfo, so later reads return false until a new
        /// order is recorded.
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
                    bool isCanExeucte = false;
                    switch (ClassicIcebergConfig.TransactionType)
                    {
                        case TransactionType.CompleteTransaction:
                            isCanExeucte = LastOrderInfo.Quantity - LastOrderInfo.Filled == 0;
                            if (!isCanExeucte) CheckLastOrderInfoStatus();
                            break;
                        case TransactionType.PartialTransaction:
                            isCanExeucte = LastOrderInfo.Filled > 0;
                            if (!isCanExeucte) CheckLastOrderInfoStatus();
                            break;
                        case TransactionType.RatioTransaction:
                            // Ratio is a percentage of the slice. For example, Quantity 7 with
                            // Ratio 50 gives Ceiling(3.5) = 4 filled lots needed.
                            isCanExeucte = LastOrderInfo.Filled >= Math.Ceiling(LastOrderInfo.Quantity * 0.01 * ClassicIcebergConfig.Ratio);
                            if (!isCanExeucte) CheckLastOrderInfoStatus();
                            break;
                        case TransactionType.TransactionInterval:
                            // This mode ignores fills and skips CheckLastOrderInfoStatus.
                            isCanExeucte = (DateTime.Now - LastOrderTime).TotalSeconds > ClassicIcebergConfig.TimeInterval;
                            break;
                        case TransactionType.RatioOrIntervalTransaction:
                            isCanExeucte = (DateTime.Now - LastOrderTime).TotalSeconds > ClassicIcebergConfig.TimeInterval ||
                                LastOrderInfo.Filled >= Math.Ceiling(LastOrderInfo.Quantity * 0.01 * ClassicIcebergConfig.Ratio);
                            break;
                    }
                    if (isCanExeucte)
                    {
                        LastOrderInfo = null;
                    }
                    return isCanExeucte;
                }
            }
        }

        readonly object lockhelper = new object();

        public ClassicIcebergStrategy(BaseSmartTradeConfig baseSmartTradeConfig) : base(baseSmartTradeConfig)
        {
            ClassicIcebergConfig = baseSmartTradeConfig as ClassicIcebergConfig;
            SmartTradeType = SmartTradeType.ClassicIceberg;
        }

        public override bool GetOrderHandsAndPrice(out int volume, out double price)
        {
            // The slice is capped by the remaining volume. For example, Hands 10 with LeftVolume 4
            // gives 4.
            volume = LeftVolume > ClassicIcebergConfig.Hands ? ClassicIcebergConfig.Hands : LeftVolume;
            price = ClassicIcebergConfig.Price;
            return true;
        }

        public override string GetStrategyConfigString()
        {
            // Joins hands, the order command's description and the trigger text from the base
            // helper with commas.
            return ClassicIcebergConfig.Hands + "," + ClassicIcebergConfig.OrderCommand.GetEnumDescription() + "," + GetTransactionTypeString
                (ClassicIcebergConfig.TransactionType, ClassicIcebergConfig.Ratio, ClassicIcebergConfig.TimeInterval);
        }
    }
}
