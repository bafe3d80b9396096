/*
 * Holds backtest results: realized and floating profit, both in money and in price-step units,
 * plus start time, running time and trade count.
 */
using System;
using Flight.Base;

namespace Flight.TradeCenter.Strategy
{
    public class StrategyProfitInfo
    {
        /// <summary>
        /// 平仓盈亏
        /// </summary>
        public double CloseProfit { get; set; }
        /// <summary>
        /// 平仓数目(价位倍数)
        /// </summary>
        public double CloseProfitUnit { get; set; }
        /// <summary>
        /// 持仓盈亏
        /// </summary>
        public double PositionProfit { get; set; }
        /// <summary>
        /// 持仓数目(价位倍数)
        /// </summary>
        public double PositionProfitUnit { get; set; }
    }
    public class StrategyRunningInfo
    {
        public DateTime StartTime { get; set; }
        public TimeSpan RunningTime { get; set; }
        public int TradeCount { get; set; }
        /// <summary>
        /// Initialized up front so the profit fields can be updated without a null check.
        /// </summary>
        public StrategyProfitInfo ProfitInfo { get; set; } = new StrategyProfitInfo();
    }
}
