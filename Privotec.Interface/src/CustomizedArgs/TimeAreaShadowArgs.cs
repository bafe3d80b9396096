using System;
using Privotec.Core;

namespace Privotec.Interface.CustomizedArgs
{
    /// <summary>
    /// Describes a shaded time range on a plot area; TradeTime and PlotArea come from the
    /// constructor.
    /// </summary>
    public class TimeAreaShadowArgs : EventArgs
    {
        /// <summary>
        /// 区域开始时间
        /// </summary>
        public DateTime BeginTime { get; set; }

        /// <summary>
        /// 区域结束时间
        /// </summary>
        public DateTime EndTime { get; set; }

        /// <summary>
        /// 标记来源周期
        /// </summary>
        public Period SourcePeriod { get; set; }

        /// <summary>
        /// 是否允许边界重合 针对分时图增加辅助工具选股问题
        /// </summary>
        public bool CanEqual { get; set; }

        /// <summary>
        /// 是否显示线条 默认显示
        /// </summary>
        public bool IsShowLine { get; set; }

        /// <summary>
        /// 标记页面类型
        /// </summary>
        public IPlotArea PlotArea { get; set; }

        /// <summary>
        /// Read-only and set only by the constructor, unlike the other properties.
        /// </summary>
        public DateTime TradeTime { get; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="beginTime">开始时间</param>
        /// <param name="endTime">结束时间 </param>
        /// <param name="sourcePeriod">源周期</param>
        public TimeAreaShadowArgs(DateTime beginTime, DateTime endTime, Period sourcePeriod,DateTime tradeTime, IPlotArea plotArea ,bool canEqual=false, bool isShowLine = true)
        {
            // By default CanEqual is false and IsShowLine is true.
            this.BeginTime = beginTime;
            this.EndTime = endTime;
            this.SourcePeriod = sourcePeriod;
            this.CanEqual = canEqual;
            this.IsShowLine = isShowLine;
            this.TradeTime = tradeTime;
            this.PlotArea = plotArea;
        }
    }
}
