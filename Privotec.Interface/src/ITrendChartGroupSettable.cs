/*
 * Settings for a trend chart group: a historical date with its previous close, multiple-trend and
 * bid-trend switches, and the period key.
 */
using System;

namespace Privotec.Interface
{
    public interface ITrendChartGroupSettable
    {
        void SetHistoryTrend(bool isHistoryTrend, DateTime historyDate, string yesterdayStr, double yesterdayPreClose, bool isLatestDay);

        bool IsSupportMultipleTrend { get; set; }

        bool IsSupportShowBidTrend { get; set; }

        void RefreshMultipleTrend();

        void SetPeriodKeyValue(string periodKey);
    }
}
