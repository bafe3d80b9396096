/*
 * Chart event arguments describing a history trend request: page name, security, date, the
 * previous day's label and close, and flags for the request's source and kind of day.
 */
using Privotec.Core;
using System;

namespace Privotec.Interface.CustomizedArgs
{
    public class HistoryTrendEventArgs : ChartEventArgs
    {
        public string PageName { get; set; }

        public Security CurrentSecurity { get; set; }

        public bool IsHistoryTrend { get; set; }

        /// <summary>
        /// A DateTime defaults to DateTime.MinValue, so a sender must set this explicitly.
        /// </summary>
        public DateTime HistoryDate { get; set; }

        /// <summary>
        /// 双击历史分时
        /// </summary>
        public bool IsFromDoubleClick { get; set; }

        public string YesterdayStr { get; set; }

        public double YesterdayPreClose { get; set; }
        /// <summary>
        /// 是否为最新一天
        /// </summary>
        public bool IsLatestDay { get; set; }
        /// <summary>
        /// 是否是除权 非主页面
        /// </summary>
        public bool IsRightsOff { get; set; }
    }
}
