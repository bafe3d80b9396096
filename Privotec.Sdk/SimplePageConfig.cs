using System;
using System.Collections.Generic;

namespace Privotec.Sdk
{
    /// <summary>
    /// Settings of a window's small charts (LayoutWindow.RightSmallChartConfig): the multi-day
    /// intraday count of each small chart, by its period key.
    /// </summary>
    public class SimplePageConfig
    {
        private readonly Dictionary<string, double> _multiTrendCounts = new Dictionary<string, double>();

        public event EventHandler<MultiTrendCountChangedEventArgs> SmallChartMultiTrendCountChanged;

        public double GetSmallChartMultiTrendCount(string periodKey, double defaultValue)
        {
            return _multiTrendCounts.TryGetValue(periodKey, out double count) ? count : defaultValue;
        }

        public void SetSmallChartMultiTrendCount(string periodKey, double value, string windowId)
        {
            _multiTrendCounts[periodKey] = value;
            SmallChartMultiTrendCountChanged?.Invoke(this, new MultiTrendCountChangedEventArgs(windowId, value, periodKey));
        }
    }
}
