/*
 * Builds the order-splitting strategy object that matches a SmartTradeType, after checking that
 * the supplied configuration is the config class that strategy expects. Each known type pairs with
 * exactly one config class, and a mismatch throws instead of building a strategy, while unknown
 * types fall back to time slicing.
 */
using Flight.Base;
using System;

namespace Flight.BusinessModule
{
    public class SmartTradeFactory
    {
        /// <summary>
        /// The check uses the generic argument T, not the runtime type of the object. A
        /// TimeSlicingConfig passed through a variable typed BaseSmartTradeConfig therefore fails
        /// the match and throws, so callers must call with the concrete config type.
        /// </summary>
        public static ISmartTrade GetSmartTradeStrategy<T>(SmartTradeType smartTradeType, T smartTradeConfig) where T : BaseSmartTradeConfig
        {
            switch (smartTradeType)
            {
                case SmartTradeType.TimeSlicing:
                    // Exact type equality is required, so a class derived from TimeSlicingConfig
                    // is rejected as well; the same rule holds for every case below.
                    if (typeof(T) != typeof(TimeSlicingConfig))
                    {
                        // This is thrown as a plain Exception, so callers cannot tell a mismatch
                        // from other failures by exception type.
                        throw new Exception("策略配置信息与策略不匹配");
                    }
                    else
                    {
                        return new TimeSlicingStrategy(smartTradeConfig);
                    }
                case SmartTradeType.ClassicIceberg:
                    if (typeof(T) != typeof(ClassicIcebergConfig))
                    {
                        throw new Exception("策略配置信息与策略不匹配");
                    }
                    else
                    {
                        return new ClassicIcebergStrategy(smartTradeConfig);
                    }
                case SmartTradeType.EffcientIceberg:
                    if (typeof(T) != typeof(EffcientIcebergConfig))
                    {
                        throw new Exception("策略配置信息与策略不匹配");
                    }
                    else
                    {
                        return new EffcientIcebergStrategy(smartTradeConfig);
                    }
                case SmartTradeType.GhostOrderSplitting:
                    if (typeof(T) != typeof(GhostOrderSplittingConfig))
                    {
                        throw new Exception("策略配置信息与策略不匹配");
                    }
                    else
                    {
                        return new GhostOrderSplittingStrategy(smartTradeConfig);
                    }
                case SmartTradeType.RandomIceberg:
                    if (typeof(T) != typeof(RandomIcebergConfig))
                    {
                        throw new Exception("策略配置信息与策略不匹配");
                    }
                    else
                    {
                        return new RandomIcebergStrategy(smartTradeConfig);
                    }

                case SmartTradeType.TWAP:
                    if (typeof(T) != typeof(TWAPConfig))
                    {
                        throw new Exception("策略配置信息与策略不匹配");
                    }
                    else
                    {
                        return new TWAPStrategy(smartTradeConfig);
                    }

                case SmartTradeType.VWAP:
                    if (typeof(T) != typeof(VWAPConfig))
                    {
                        throw new Exception("策略配置信息与策略不匹配");
                    }
                    else
                    {
                        return new VWAPStrategy(smartTradeConfig);
                    }

                // Any other enum value builds a TimeSlicingStrategy with no config type check at
                // all.
                default:
                    return new TimeSlicingStrategy(smartTradeConfig);
            }
        }
    }
}
