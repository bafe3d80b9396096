/*
 * Tracks active strategies in a static dictionary keyed by ID, and mirrors whether any exist into
 * the persisted "Strategy-Running" setting. Adding sets the flag to "1"; removing the last entry
 * sets it to "0". OrderLockedByStragety and IsRunningByStrategy look for a running or paused
 * strategy on a symbol and report it as an error result or a bool. StrategyAbend empties the
 * dictionary and reports whether the persisted flag was still "1", clearing it as it does so.
 */
using Flight.Base;
using Privotec.Util;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Flight.TradeCenter.Strategy
{
    /// <summary>
    /// 策略管理
    /// </summary>
    public static class StrategyManager
    {
        /// <summary>
        /// Keyed by strategy ID. A symbol can be held by several entries, and the lock checks below
        /// look at every match.
        /// </summary>
        public static ConcurrentDictionary<string, ITradeStrategy> Strategies = new ConcurrentDictionary<string, ITradeStrategy>();

        internal static bool AddRunningStrategy(ITradeStrategy strategy)
        {
            // The flag is written before TryAdd, so it becomes "1" even when the ID is already
            // present and nothing is added.
            Flight.Sdk.SettingManager.Instance.SetValue("Strategy-Running", "1");
            var ret = Strategies.TryAdd(strategy.ID, strategy);
            return ret;
        }

        internal static bool RemoveStrategy(ITradeStrategy strategy)
        {
            ITradeStrategy ret;
            var result = Strategies.TryRemove(strategy.ID, out ret);
            // The flag is cleared only when the dictionary is empty, even after removing an ID
            // that was not present.
            if (Strategies.Count == 0)
            {
                Flight.Sdk.SettingManager.Instance.SetValue("Strategy-Running", "0");
            }
            return result;
        }

        /// <summary>
        /// 检查证券是否被策略运用了
        /// </summary>
        /// <param name="symbol"></param>
        /// <returns></returns>
        public static ResultInfo<string> OrderLockedByStragety(string symbol)
        {
            // The first running or paused strategy found for the symbol is examined. Stopped
            // strategies on the same symbol are skipped.
            var strategy = Strategies.Values.FirstOrDefault(x => x.Symbol == symbol && (x.State == StrategyState.Running || x.State == StrategyState.Paused));
            if (strategy != null)
            {
                if (strategy.State == StrategyState.Running || strategy.State == StrategyState.Paused)
                {
                    // Error code -1 carries a message naming the symbol and the strategy type's
                    // description; when no strategy matches, a default ResultInfo is returned.
                    return new ResultInfo<string>(-1, symbol + "的" + strategy.StrategyType.GetEnumDescription() + "正在运行，请结束后再进行交易", null);
                }
            }
            return new ResultInfo<string>();
        }

        /// <summary>
        /// 检查证券是否在运行策略
        /// </summary>
        /// <param name="symbol"></param>
        /// <returns></returns>
        public static bool IsRunningByStrategy(string symbol)
        {
            // Applies the same match as OrderLockedByStragety, with a bool result instead of a
            // message.
            var strategy = Strategies.Values.FirstOrDefault(x => x.Symbol == symbol && (x.State == StrategyState.Running || x.State == StrategyState.Paused));
            if (strategy != null)
            {
                if (strategy.State == StrategyState.Running || strategy.State == StrategyState.Paused)
                {
                    return true;
                }
            }
            return false;
        }

        public static bool StrategyAbend()
        {
            // In-memory entries are discarded before the persisted flag is read, so the result
            // depends only on the setting.
            if (Strategies.Count > 0)
            {
                Strategies.Clear();
            }
            var isabend = Sdk.SettingManager.Instance.GetValue("Strategy-Running", "0", true) == "1";
            if (isabend)
            {
                // Resetting the flag means a second call reports false until a strategy is added
                // again.
                Sdk.SettingManager.Instance.SetValue("Strategy-Running", "0");
            }
            return isabend;
        }
    }
}
