using Drawing.Abstraction.DrawLineToolInterface;
using Privotec.DrawLineTool.Model;

namespace Privotec.DrawLineTool.Util
{
    /// <summary>
    /// 表示周期水平
    /// </summary>
    public enum CrossPeriodLevel
    {
        /// <summary>
        /// 秒级别，包括分钟的周期
        /// </summary>
        SecondLevel = 0,
        /// <summary>
        /// 分钟级别
        /// </summary>
        MinuteLevel = 1,
        /// <summary>
        /// 日级别，1日
        /// </summary>
        DayLevel = 2,
        /// <summary>
        /// 周级别，1周
        /// </summary>
        WeekLevel = 3,
        /// <summary>
        /// 月级别，1个月
        /// </summary>
        MonthLevel = 4,
        /// <summary>
        /// 季度级别，1个季，三个月
        /// </summary>
        SeasonLevel = 5,
        /// <summary>
        /// 年级别，1年
        /// </summary>
        YearLevel = 6
    }
}
