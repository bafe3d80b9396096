/*
 * Sizes orders from traded market volume. Each trade print that arrives while Status is 0 adds its
 * volume to _marketDealingTotal, and every MarketDealing lots of market volume earn Hands lots of
 * this order. IsCanExecute compares that running total with the market volume already matched by
 * lots sent (TotalVolume minus LeftVolume). GetOrderHandsAndPrice turns the surplus into a lot
 * count and prices it from the quote. StartStrategy points the feed at the symbol and starts it,
 * and EndStrategy detaches the handler the constructor attached.
 */
using Flight.Base;
using Flight.Quote;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.Util;
using System;
using Jalsavan.Sdk;

namespace Flight.BusinessModule
{
    /// <summary>
    /// VWAP智能交易
    /// </summary>
    public class VWAPStrategy : BaseSmartStrategy, IFollowOrder
    {
        /// <summary>
        /// VWAP智能交易配置
        /// </summary>
        public VWAPConfig VWAPConfig { get; set; }
        /// <summary>
        /// 构造函数初始化，主要赋值相关的交易配置
        /// </summary>
        /// <param name="baseSmartTradeConfig"></param>
        public VWAPStrategy(BaseSmartTradeConfig baseSmartTradeConfig) : base(baseSmartTradeConfig)
        {
            // Requires a VWAPConfig; any other type leaves this property null, and later members
            // throw on it.
            VWAPConfig = baseSmartTradeConfig as VWAPConfig;
            SmartTradeType = Flight.BusinessModule.SmartTradeType.VWAP;
            // The handler is attached here, but the feed only receives a security and starts in
            // VWAPStrategy_StartStrategy.
            _lastDealDataFeed.TradeHistoryRowDataChange += LastDealDataFeed_TradeHistoryRowDataChange;
            StartStrategy += VWAPStrategy_StartStrategy;
            EndStrategy += VWAPStrategy_EndStrategy;
        }

        private void VWAPStrategy_EndStrategy()
        {
            _lastDealDataFeed.TradeHistoryRowDataChange -= LastDealDataFeed_TradeHistoryRowDataChange;
        }

        private void VWAPStrategy_StartStrategy()
        {
            _lastDealDataFeed.security = QuerySupport.ConvertSymbolToSecurity(VWAPConfig.Symbol);
            _lastDealDataFeed.StartSubLastDealData();
        }

        /// <summary>
        /// 每次变化记录成交量 注意这个变化且是在executing状态中变化的设置获取委托用.
        /// </summary>
        /// <param name="tradeHistoryRowData"></param>
        private void LastDealDataFeed_TradeHistoryRowDataChange(TradeHistoryRowData tradeHistoryRowData)
        {
            if (Status == 0)
            {
                // Volume arriving while Status is anything other than 0 is dropped and never
                // counted later.
                _marketDealingTotal += (int)tradeHistoryRowData.LatestTransactionVolume;
            }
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
                if (VWAPConfig.OrderSide == OrderSide.Buy)
                {
                    if (VWAPConfig.OrderType == OrderType.MKT)
                    {
                        price = TradeHelper.GetOverPrice(VWAPConfig.Symbol, PosSide.Short);
                    }
                    else
                    {
                        if (!QuoteManager.Instance.GetOrderQuote(VWAPConfig.Symbol, VWAPConfig.OrderType, OrderSide.Buy, out price))
                        {
                            // A failed buy-side quote shows an error tip and returns false
                            // directly, whereas the sell side below throws into the catch, which
                            // logs it; both return false with volume 0.
                            MessageTip.SetError("智能交易已暂停", "获取合约行情数据失败 合约代码 : " + VWAPConfig.Symbol, this.BaseSmartTradeConfig.BrokerAccount);
                            return false;
                        }
                    }
                }
                else
                {
                    if (VWAPConfig.OrderType == OrderType.MKT)
                    {
                        price = TradeHelper.GetOverPrice(VWAPConfig.Symbol, PosSide.Long);
                    }
                    else
                    {
                        if (!QuoteManager.Instance.GetOrderQuote(VWAPConfig.Symbol, VWAPConfig.OrderType, OrderSide.Sell, out price))
                        {
                            throw new Exception("获取合约行情数据失败 合约代码 : " + VWAPConfig.Symbol);
                        }
                    }
                }
                // Writes the fetched price back into the config, so VWAPConfig.Price holds the
                // last price used.
                VWAPConfig.Price = price;

                // Market volume already used up by orders sent so far. Both are ints, so the
                // product is taken before dividing by Hands.
                var elapsedTimes = (VWAPConfig.TotalVolume - LeftVolume) * VWAPConfig.MarketDealing / VWAPConfig.Hands; //计算已经下单的轮次
                // The division by MarketDealing is integer and happens before the cast, so partial
                // blocks are dropped. Example: TotalVolume 10, LeftVolume 8, MarketDealing 100 and
                // Hands 2 give elapsedTimes 100; with 350 counted, (350 - 100) / 100 = 2, and
                // times 2 gives 4 lots.
                volume = (int)Math.Ceiling((double)((_marketDealingTotal - elapsedTimes) / VWAPConfig.MarketDealing) * VWAPConfig.Hands); //计算出下一笔下单的手数   _marketDealingTotal为实时汇计的成交量
                volume = LeftVolume > volume ? volume : LeftVolume;
                return true;
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "VWAP策略执行异常", ex.ToString() ?? "");
                return false;
            }
        }

        public void SetFollowOrderConfig()
        {
            // Follow-up points, times and SettedPeriod are copied only when follow-up is enabled.
            IsFollowUp = VWAPConfig.IsFollowUp;
            if (IsFollowUp)
            {
                FollowUpPoints = VWAPConfig.FollowUpPoints;
                FollowUpTimes = VWAPConfig.FollowUpTimes;
                SettedPeriod = ConfigAccessor.GetTradeSettingProperty((s) => s.FollowPriceTriggeringConditions, new Code_F(VWAPConfig.Symbol).ProductClass);
            }
        }

        /// <summary>
        /// 获取策略执行条件 点检查看swich 只做配置策略过滤检查.
        /// </summary>
        public override bool IsCanExecute
        {
            get
            {
                //前提: 现在发送中
                if (IsExcuting)
                {
                    // While IsExcuting is set, this check reports false regardless of market
                    // volume.
                    return false;
                }

                // Here MarketDealing / Hands is floating point, unlike the integer form in
                // GetOrderHandsAndPrice. Example: 10 total, 8 left, 100 and 2 give 2 * 50 = 100
                // already matched; with 250 counted, c1 is 150, which passes.
                var total = (VWAPConfig.TotalVolume - LeftVolume) * ((double)VWAPConfig.MarketDealing / VWAPConfig.Hands);

                var c1 = _marketDealingTotal - total;

                //市场变化量 >= 成交设置量. 
                return c1 >= VWAPConfig.MarketDealing;
            }
        }

        /// <summary>
        /// 获取执行拆分时候的策略配置的字符串 
        /// </summary>
        /// <returns></returns>
        public override string GetStrategyConfigString()
        {
            // Joins MarketDealing, Hands and the order type and order command descriptions, then
            // adds the follow-up marker or the no-follow-up text.
            return ($"{VWAPConfig.MarketDealing.ToString()},{VWAPConfig.Hands.ToString()},{VWAPConfig.OrderType.GetEnumDescription()},{VWAPConfig.OrderCommand.GetEnumDescription()},{ (VWAPConfig.IsFollowUp ? $"追单,{VWAPConfig.FollowUpPoints.ToString()},{VWAPConfig.FollowUpTimes.ToString()}" : "不追单")}");
        }

        /// <summary>
        /// 市场推送总成交数
        /// </summary>
        private int _marketDealingTotal;

        /// <summary>
        /// 每次变化数据手 每次变化都计算此时积累的成交量
        /// </summary>
        private LastDealDataFeed _lastDealDataFeed = new LastDealDataFeed();
    }
}
