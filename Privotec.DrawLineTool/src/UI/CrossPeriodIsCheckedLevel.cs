namespace Privotec.DrawLineTool.UI
{
    /// <summary>
    /// 画趋势线 周期属性的Key
    /// 周期自定义的优先级判断直接参考这个进行判断
    /// </summary>
    public class CrossPeriodIsCheckedLevel
    {
        /// <summary>
        /// 秒
        /// </summary>
        public const int SecondLevel = 0;
        /// <summary>
        /// 分钟
        /// </summary>
        public const int MinuteLevel = 1;
        /// <summary>
        ///  天
        /// </summary>
        public const int DayLevel = 2;
        /// <summary>
        /// 周
        /// </summary>
        public const int WeekLevel = 3;
        /// <summary>
        /// 月
        /// </summary>
        public const int MonthLevel = 4;
        /// <summary>
        /// 季
        /// </summary>
        public const int SeasonLevel = 5;
        /// <summary>
        /// 年
        /// </summary>
        public const int YearLevel = 6;
    }
}
