/*
 * Precomputes a TWAP schedule: the constructor turns Duration and TimeInterval into a round count
 * and fills _orders with random per-round lot counts that sum to TotalVolume.
 * GetOrderHandsAndPrice hands out one _orders entry per call through _index, pricing it from the
 * live quote, or from TradeHelper for market orders. IsCanExecute lets a round through only after
 * TimeInterval seconds have passed since LastOrderTime.
 */
using Flight.Base;
using Flight.Quote;
using Privotec.Util;
using System;
using System.Collections.Generic;
using Jalsavan.Sdk;

namespace Flight.BusinessModule
{
    /// <summary>
    /// TWAP 智能交易 
    /// </summary>
    public class TWAPStrategy : BaseSmartStrategy
    {
        /// <summary>
        /// TWAP 智能交易配置
        /// </summary>
        public TWAPConfig TWAPConfig { get; set; }
        /// <summary>
        /// 操作委托数量的轮数
        /// </summary>
        int _times;
        /// <summary>
        /// 请求价格的下标 (第几轮）
        /// </summary>
        int _index;
        /// <summary>
        /// 构造函数初始化，主要赋值相关的交易配置
        /// </summary>
        /// <param name="baseSmartTradeConfig"></param>
        public TWAPStrategy(BaseSmartTradeConfig baseSmartTradeConfig) : base(baseSmartTradeConfig)
        {
            TWAPConfig = baseSmartTradeConfig as TWAPConfig;
            SmartTradeType = Flight.BusinessModule.SmartTradeType.TWAP;
            // Example: Duration 60 and TimeInterval 20 give 60 / 20 + 1 = 4 rounds; integer
            // division drops any remainder.
            _times = TWAPConfig.Duration / TWAPConfig.TimeInterval + 1;
            // _orders and _random are field initializers, so they already exist when this
            // constructor body calls GetOrders.
            GetOrders(TWAPConfig.HandsUpLimit, _times, TWAPConfig.TotalVolume, _random);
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
            // Once every scheduled slice has been handed out, this returns false with volume 0.
            if (_index > _orders.Count - 1)
            {
                return false;
            }
            // Slice size comes from the precomputed schedule and is not clamped to LeftVolume
            // here.
            volume = _orders[_index];
            if (TWAPConfig.OrderSide == OrderSide.Buy)
            {
                if (TWAPConfig.OrderType == OrderType.MKT)
                {
                    // Market buys take their price from TradeHelper.GetOverPrice with
                    // PosSide.Short; market sells below pass PosSide.Long.
                    price = TradeHelper.GetOverPrice(TWAPConfig.Symbol, PosSide.Short);
                }
                else
                {
                    if (!QuoteManager.Instance.GetOrderQuote(TWAPConfig.Symbol, TWAPConfig.OrderType, OrderSide.Buy, out price))
                    {
                        // This throw is not caught here, so the caller sees the exception and
                        // _index does not advance, leaving the same slice to be tried next.
                        throw new Exception("获取合约行情数据失败 合约代码 : " + TWAPConfig.Symbol);
                    }
                }
            }
            else
            {
                if (TWAPConfig.OrderType == OrderType.MKT)
                {
                    price = TradeHelper.GetOverPrice(TWAPConfig.Symbol, PosSide.Long);
                }
                else
                {
                    if (!QuoteManager.Instance.GetOrderQuote(TWAPConfig.Symbol, TWAPConfig.OrderType, OrderSide.Sell, out price))
                    {
                        throw new Exception("获取合约行情数据失败 合约代码 : " + TWAPConfig.Symbol);
                    }
                }
            }
            _index++;
            return true;
        }

        /// <summary>
        /// 根据轮数次数和整体数量，按Twap的算法得到每次委托数量的数组
        /// </summary>
        /// <param name="handUpLimit"></param>
        /// <param name="times"></param>
        /// <param name="total"></param>
        /// <param name="random"></param>
        private void GetOrders(int handUpLimit, int times, int total, Random random)
        {
            int currentvol = 0; //已经包含的委托量
            // Each round needs at least one lot, so there are never more rounds than lots.
            times = Math.Min(times, total); //每轮至少一手，轮数不超过总手数
            // vol1 leaves one lot for every later round, and vol2 forces enough now that later
            // rounds at HandsUpLimit can still finish, so the draws sum exactly to total. Example
            // with limit 3, 4 rounds and total 10: round 1 draws from 1..3, and if the draws go 2,
            // 3, 2, round 4 gets exactly 3. This holds only while total is at most HandsUpLimit
            // times the rounds; beyond that the lower bound passes the upper bound and Random.Next
            // throws.
            for (int i = 1; i <= times; i++)
            {
                //当前轮数计算，保证不超过剩余量，且在剩余量大于每轮手数设置的情况下保证还留有每轮手数
                int vol1 = total - currentvol - times + i;
                //算出手数的的下限
                int vol2 = total - currentvol - handUpLimit * (times - i);
                //在剩余轮数手数的下限和算出的上限中随
                int currenthand = random.Next(vol2 < 1 ? 1 : vol2, Math.Min(vol1, handUpLimit) + 1);
                currentvol += currenthand;
                _orders.Add(currenthand);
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
                    var currentTime = DateTime.Now;
                    var ts = currentTime - LastOrderTime;
                    // Only elapsed time gates a round; fills of earlier rounds are not consulted.
                    return ts.TotalSeconds > TWAPConfig.TimeInterval;
                }
            }
        }

        /// <summary>
        /// 获取执行拆分时候的策略配置的字符串 
        /// </summary>
        /// <returns></returns>
        public override string GetStrategyConfigString()
        {
            // Joins duration, lot limit, interval, the order type's description and the order
            // command's description, in that order.
            return $"{TWAPConfig.Duration.ToString()},{TWAPConfig.HandsUpLimit.ToString()},{TWAPConfig.TimeInterval.ToString()},{TWAPConfig.OrderType.GetEnumDescription()},{TWAPConfig.OrderCommand.GetEnumDescription()}";
        }

        /// <summary>
        /// 锁对象 
        /// </summary>
        private readonly object lockhelper = new object();
        /// <summary>
        /// 获取委托订单序列 按TWAP算法
        /// </summary>
        private List<int> _orders = new List<int>();
        private Random _random = new Random();
    }
}
