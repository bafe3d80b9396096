/*
 * Plain EventArgs describing a time range to shade on a plot area: begin and end times, the source
 * candle period, a trade time, the target IPlotArea and two display flags.
 */
using Drawing.Abstraction.Interface;
using Privotec.Core;
using System;

namespace Privotec.Interface
{
    /// <summary>
    /// 显示区域有色阴影范围图颜色的事件参数
    /// </summary>
    public class TimeAreaShadowArgs : EventArgs
    {
        /// <summary>
        /// When omitted, canEqual is false and isShowLine is true; TradeTime is get-only, so unlike
        /// the other properties it cannot change after construction.
        /// </summary>
        public TimeAreaShadowArgs(DateTime beginTime, DateTime endTime, Period sourcePeriod, DateTime tradeTime, IPlotArea plotArea,bool canEqual=false, bool isShowLine = true)
        {
            this.BeginTime = beginTime;
            this.EndTime = endTime;
            this.SourcePeriod = sourcePeriod;
            this.CanEqual = canEqual;
            this.IsShowLine = isShowLine;
            this.TradeTime = tradeTime;
            this.PlotArea = plotArea;
        }
        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime BeginTime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime EndTime { get; set; }
        /// <summary>
        /// K线周期
        /// </summary>
        public Period SourcePeriod { get; set; }
        /// <summary>
        /// 开始时间和结束时间可以相等
        /// </summary>
        public bool CanEqual { get; set; }

        public bool IsShowLine { get; set; }
        public IPlotArea PlotArea { get; set; }

        public DateTime TradeTime { get; }
    }
}
