/*
 * Chart event argument with no constructor, so the caller sets every property: a page name, a
 * security, a history date and flags such as IsFromDoubleClick, IsLatestDay and IsRightsOff. Unset
 * bools stay false and HistoryDate stays DateTime.MinValue.
 */
using Drawing.Abstraction.Interface;
using Privotec.Api.Quotes;
using Privotec.Core;
using System;

namespace Privotec.Interface
{
    public class HistoryTrendEventArgs : ChartEventArgs
    {
        public string PageName { get; set; }

        public Security CurrentSecurity { get; set; }

        public bool IsHistoryTrend { get; set; }

        public DateTime HistoryDate { get; set; }
        public bool IsFromDoubleClick { get; set; }

        public string YesterdayStr { get; set; }
        public double YesterdayPreClose { get; set; }
        public bool IsLatestDay { get; set; }

        public bool IsRightsOff { get; set; }
    }
}
