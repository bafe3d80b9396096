/*
 * Keeps the grid strategies in a thread-safe dictionary keyed by strategy ID. It mirrors whether
 * any strategy is running into the StrategyRunningState config flag: the flag is set to 1 on add,
 * and reset to 0 when the last strategy is removed or on StrategyAbend. Symbol checks look at one
 * strategy for that symbol and treat RUNNING or Pause as blocking trading.
 */
using Flight.Base;
using Privotec.Interface;
using System.Collections.Concurrent;
using System.Linq;
using Jalsavan.Sdk;

namespace Product.Data
{
    /// <summary>
    /// 策略主类
    /// </summary>
    class StrategyManager : IGridStrategyManageService
    {
        /// <summary>
        /// 当前运行中的策略
        /// </summary>
        public ConcurrentDictionary<string, GridStrategyInfo> Strategies = new ConcurrentDictionary<string, GridStrategyInfo>();
        /// <summary>
        /// 添加正在运行的策略
        /// </summary>
        /// <param name="strategyInfo"></param>
        /// <returns></returns>
        public bool AddRunningStrategy(GridStrategyInfo strategyInfo)
        {
            // The flag is set before TryAdd, so it becomes 1 even when the ID already exists and
            // the add returns false.
            AppService.ConfigAccessor.SetProperty<TradeSettings, int>(s => s.Common.StrategyRunningState, 1);
            return Strategies.TryAdd(strategyInfo.ID, strategyInfo);
        }
        /// <summary>
        /// 移除策略
        /// </summary>
        /// <param name="strategyInfo"></param>
        public bool RemoveStrategy(GridStrategyInfo strategyInfo)
        {
            var result = Strategies.TryRemove(strategyInfo.ID, out GridStrategyInfo p);
            // This check runs even when the ID was absent, so a failed remove on an empty
            // dictionary still writes 0.
            if (Strategies.Count == 0)
            {
                AppService.ConfigAccessor.SetProperty<TradeSettings, int>(s => s.Common.StrategyRunningState, 0);
            }
            return result;
        }
        /// <summary>
        /// 判断标的指数是否可以进行交易
        /// </summary>
        /// <returns></returns>
        public ResultInfo<string> OrderLockedByStragety(string symbol)
        {
            // Only one strategy per symbol is checked; if several share a symbol, the dictionary's
            // unspecified value order decides which one.
            var strategyInfo = Strategies.Values.FirstOrDefault(x => x.Symbol == symbol);
            if (null != strategyInfo)
            {
                if (strategyInfo.State == StrategyState.RUNNING ||
                    strategyInfo.State == StrategyState.Pause)
                {
                    // Code -1 blocks the order; any other state falls through to the default
                    // success result.
                    return new ResultInfo<string>(-1, symbol + "的" + strategyInfo.StrategyType.GetEnumDescription() + "正在运行，请结束后再进行交易");
            }
                }
            return new ResultInfo<string>();
        }
        /// <summary>
        /// 标的指数是否正在运行着策略
        /// </summary>
        /// <param name="symbol"></param>
        /// <returns></returns>
        public bool IsRunningByStrategy(string symbol)
        {
            // Same lookup and state test as OrderLockedByStragety, returned as a bool.
            var strategyInfo = Strategies.Values.FirstOrDefault(x => x.Symbol == symbol);
            if (null != strategyInfo)
            {
                if (strategyInfo.State == StrategyState.RUNNING ||
                    strategyInfo.State == StrategyState.Pause)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 策略管理服务关闭
        /// </summary>
        public bool StrategyAbend()
        {
            if (Strategies.Count > 0)
            {
                Strategies.Clear();
            }
            //监听程序进程意外退出,刷新策略运行状态
            bool result = AppService.ConfigAccessor.GetProperty<TradeSettings, int>(s => s.Common.StrategyRunningState) == 1;
            // True only when the stored flag was still 1, meaning strategies were marked running
            // when the process last stopped.
            if (result)
            {
                AppService.ConfigAccessor.SetProperty<TradeSettings, int>(s => s.Common.StrategyRunningState, 0);
            }
            return result;
        }
        /// <summary>
        /// 获取所有策略运行信息
        /// </summary>
        /// <returns></returns>
        public System.Collections.Generic.List<GridStrategyInfo> GetStrategyInfos()
        {
            // A new list, so later adds and removes do not change it.
            return Strategies.Values.ToList();
        }
    }
}
