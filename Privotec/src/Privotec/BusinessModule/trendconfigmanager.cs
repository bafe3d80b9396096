/*
 * Keeps the number of days shown in multi-day trend charts. A lazily created singleton holds
 * per-window counts and per-period counts for DiyPageGroup charts, while small-chart counts are
 * read from and written to the owning layout window's RightSmallChartConfig. GetMultipleTrendCount
 * and SetMultipleTrendCount choose the storage from ChartGroupBusType and whether periodKey is
 * empty, and the two dictionary paths clamp values to 0.5..10 and raise MultiTrendCountChanged.
 * Window entries are dropped when the console reports that a layout window has closed.
 */
using Flight.Base;
using Privotec.Sdk;
using Privotec.UI;
using System;
using System.Collections.Generic;
using Jalsavan.Sdk;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// 可用分时数量发生改变
    /// </summary>
    public class AvailableTrendCountChangedEventArgs : EventArgs
    {
        /// <summary>
        /// 证券代码
        /// </summary>
        public string SecurityCode { get; } 
        /// <summary>
        /// 目前可用数量
        /// </summary>
        public double AvailableCount { get; } 
        /// <summary>
        /// AvailableTrendCountChangedEventArgs
        /// </summary>
        /// <param name="securityCode"></param>
        /// <param name="availableCount"></param>
        public AvailableTrendCountChangedEventArgs(string securityCode,double availableCount)
        {
            // Both values are set once here and passed through unchanged from
            // NotifyAvailableTrendCount.
            SecurityCode = securityCode;
            AvailableCount = availableCount;
        }
    }

    public class TrendConfigManager
    {
        public event EventHandler<MultiTrendCountChangedEventArgs> MultiTrendCountChanged; 
        public event EventHandler<AvailableTrendCountChangedEventArgs> AvailableTrendCountChanged;
        /// <summary>
        /// Lower clamp bound used by SetMultipleTrendCount; the upper bound of 10 is written inline
        /// in both branches.
        /// </summary>
        public const double HALFDAY = 0.5; 
        /// <summary>
        /// Window ID to count, written by the general branch of SetMultipleTrendCount, which also
        /// receives SmallChart and DiyPageGroup calls that have an empty periodKey. Entries are
        /// removed when their window closes.
        /// </summary>
        private Dictionary<string, double> _dicWindowMultiTrendCount = new Dictionary<string, double>();
        /// <summary>
        /// periodKey to count for DiyPageGroup. It is not keyed by window, so one value is shared
        /// by every window and is never removed.
        /// </summary>
        private Dictionary<string, double> _dicDiyPageGroupMultiTrendCount = new Dictionary<string, double>();
        private static object objLock = new object();
        private static TrendConfigManager trendInstance = null;

        /// <summary>
        /// The handler is attached once and never detached, which is fine because the singleton is
        /// never replaced.
        /// </summary>
        TrendConfigManager() 
        {
            AppService.ConsoleEvent.LayoutWindowClosed += OnLayOutWindowClosed;
        }
        /// <summary>
        /// 获取单例
        /// </summary>
        /// <returns></returns>
        public static TrendConfigManager GetInstance()
        {
            // Double-checked locking: the outer check skips the lock once the instance exists, and
            // the inner check stops two threads that both saw null from each building an instance.
            if (trendInstance == null)
            {
                lock (objLock)
                {
                    if (trendInstance == null)
                    {
                        trendInstance = new TrendConfigManager();
                    }
                }
            }
            return trendInstance;
        }
        /// <summary>
        /// Only the window dictionary is cleared; period counts and small-chart config values are
        /// left untouched.
        /// </summary>
        private void OnLayOutWindowClosed(string windowID)
        {
            if (string.IsNullOrEmpty(windowID))
            {
                return;
            }
            _dicWindowMultiTrendCount.Remove(windowID);
        }
        /// <summary>
        /// 通过是否是多日分时方式，用消息分发之间通信
        /// </summary>
        /// <returns>多日个数</returns>
        public double GetMultipleTrendCount(bool isSupportMultipleTrend, ChartGroupBusType chartGroupBusType, double localMultipleTrendCount, string windowId, string periodKey="")
        {
            if (chartGroupBusType == ChartGroupBusType.SmallChart && !string.IsNullOrEmpty(periodKey))
            {                
                return GetSmallChartMultipleTrendCount(windowId, periodKey, localMultipleTrendCount);
            }
            else if (chartGroupBusType == ChartGroupBusType.DiyPageGroup && !string.IsNullOrEmpty(periodKey))
            {
                if (_dicDiyPageGroupMultiTrendCount.TryGetValue(periodKey, out double tempMultipleTrendCount))
                {
                    return tempMultipleTrendCount;
                }
                else
                {
                    return localMultipleTrendCount;
                }
            }
            // 指标和拆单统计默认使用自己的多日个数
            else if (chartGroupBusType == ChartGroupBusType.Statistics|| chartGroupBusType == ChartGroupBusType.SmallChart)
            {
                return localMultipleTrendCount;
            }
            else
            {
                if (!isSupportMultipleTrend)
                {
                    return 1;
                }
                else
                {
                    // A null ID or a window never set also yields 1 through the final return, not
                    // localMultipleTrendCount.
                    if (!string.IsNullOrEmpty(windowId) && _dicWindowMultiTrendCount.ContainsKey(windowId))
                    {
                        return _dicWindowMultiTrendCount[windowId];
                    }
                }
            }
            return 1;
        }

        /// <summary>
        /// Returns defaultValue when periodKey or windowId is empty or no window matches; otherwise
        /// the config decides and receives the same default.
        /// </summary>
        private double GetSmallChartMultipleTrendCount(string windowId, string periodKey,double defaultValue)
        {
            if (string.IsNullOrEmpty(periodKey))
            {
                return defaultValue;
            }

            var tempConfig = GetSmallChartConfig(windowId);  //小图使用框架内部统一定义的settings
            if (tempConfig == null)
            {
                return defaultValue;
            }
            return  tempConfig.GetSmallChartMultiTrendCount(periodKey, defaultValue);
        }
        /// <summary>
        /// 设置多日走势的个数
        /// </summary>
        /// <param name="multipleTrendCount">多日个数</param>
        /// <param name="chartGroupBusType">走势图组业务类型</param>
        /// <param name="windowId">当前布局窗口</param>
        /// <param name="periodKey">周期key</param>
        public void SetMultipleTrendCount(double multipleTrendCount,ChartGroupBusType chartGroupBusType,string windowId,string periodKey="")
        {
            if (chartGroupBusType == ChartGroupBusType.SmallChart && !string.IsNullOrEmpty(periodKey))
            {
                  SetSmallChartMultipleTrendCount(windowId, periodKey, multipleTrendCount);              
            }
            else if (chartGroupBusType == ChartGroupBusType.DiyPageGroup && !string.IsNullOrEmpty(periodKey))
            {
                // Example: 12 becomes 10 and 0.2 becomes 0.5, while 3 is stored unchanged.
                if (multipleTrendCount > 10)
                {
                    multipleTrendCount = 10;
                }

                if (multipleTrendCount < HALFDAY)
                {
                    multipleTrendCount = HALFDAY;
                }

                _dicDiyPageGroupMultiTrendCount[periodKey] = multipleTrendCount;
                // The event carries periodKey so listeners can tell a period-wide change from a
                // window change, which sends an empty key.
                MultiTrendCountChanged?.Invoke(this, new MultiTrendCountChangedEventArgs(windowId, multipleTrendCount, periodKey));
            }
            else if (chartGroupBusType != ChartGroupBusType.Statistics)
            {
                if (multipleTrendCount > 10)
                {
                    multipleTrendCount = 10;
                }
     
                if (multipleTrendCount < HALFDAY)
                {
                    multipleTrendCount = HALFDAY;
                }

                // The ID check comes after clamping, so a missing ID stores nothing and raises no
                // event.
                if (string.IsNullOrEmpty(windowId))
                {
                    return;
                }
                _dicWindowMultiTrendCount[windowId] = multipleTrendCount;
                MultiTrendCountChanged?.Invoke(this, new MultiTrendCountChangedEventArgs(windowId, multipleTrendCount, ""));
            }
        }
        /// <summary>
        /// 通知可用分时数量改变了
        /// </summary>
        /// <param name="securityCode">证券代码</param>
        /// <param name="availableCount">可用数量</param>
        public void NotifyAvailableTrendCount(string securityCode, double availableCount)
        {
            AvailableTrendCountChanged?.Invoke(this, new AvailableTrendCountChangedEventArgs(securityCode, availableCount));
        }

        private void SetSmallChartMultipleTrendCount(string windowId, string periodKey,double value)
        {
            var tempConfig = GetSmallChartConfig(windowId);
            // No MultiTrendCountChanged is raised on this path, and a missing window makes the
            // call do nothing.
            tempConfig?.SetSmallChartMultiTrendCount(periodKey, value, windowId);  
        }
        
        /// <summary>
        /// Searches AllWindows by ID on every call and returns null for an empty ID, for no
        /// matching window, or for a window whose RightSmallChartConfig is null.
        /// </summary>
        private static SimplePageConfig GetSmallChartConfig(string windowId)
        {
            if (string.IsNullOrEmpty(windowId))
            {
                return null;
            }
            return  LayoutWindowManager.AllWindows.Find(r => r.ID == windowId)?.RightSmallChartConfig;           
        }
    }
     
}   
