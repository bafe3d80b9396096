/*
 * Running statistics for a strategy. ProfitInfo starts as a new StrategyProfitInfo, so it is
 * non-null unless replaced.
 */
using System;

namespace Flight.Base
{
    public class StrategyRunningInfo
    {
        public DateTime StartTime { get; set; }
        public TimeSpan RunningTime { get; set; }
        public int TradeCount { get; set; }
        public StrategyProfitInfo ProfitInfo { get; set; } = new StrategyProfitInfo();
    }
}
