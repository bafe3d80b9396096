/*
 * Defines two preset display contexts for small charts, written as object initializers over
 * ChartDisplayContext. Any property a preset leaves unset keeps the class default.
 */
namespace Privotec.Interface
{
    public class CustomChartDisplaySettings
    {
        /// <summary>
        /// Shows the toolbox but hides its F10, multi-period and toggle entries, and sets all three
        /// MemType values to "small". Static readonly fixes only the reference: the properties have
        /// public setters, so a change made through this field is seen by every later reader of it.
        /// </summary>
        public static readonly ChartDisplayContext SmallChart1 = new ChartDisplayContext
        {
            ToolBoxF10Show = false,
            ToolBoxMultiPeriodShow = false,
            ToolBoxShow = true,
            ToolBoxToogleShow = false,
            DoubleClickTrendJump = true,
            DoubleClickCandleJump = true,
            UseLocalSelected = true,
            UpdateIndicatorBySecurityConf = true,
            KlineZoomMemType = "small",
            DeputyMemType = "small",
            PeriodMemType = "small",
            PeriodMemKey = "RightSmallChartGroupPeriodUp"
        };

        /// <summary>
        /// Same settings as SmallChart1 except that DefaultCandle is true and PeriodMemKey names a
        /// different key.
        /// </summary>
        public static readonly ChartDisplayContext SmallChart2 = new ChartDisplayContext
        {
            ToolBoxF10Show = false,
            ToolBoxMultiPeriodShow = false,
            ToolBoxShow = true,
            ToolBoxToogleShow = false,
            DoubleClickTrendJump = true,
            DoubleClickCandleJump = true,
            UseLocalSelected = true,
            DefaultCandle = true,
            UpdateIndicatorBySecurityConf = true,
            KlineZoomMemType = "small",
            DeputyMemType = "small",
            PeriodMemType = "small",
            PeriodMemKey = "RightSmallChartGroupPeriodDown"
        };
    }

    /// <summary>
    /// A new instance without an initializer has every toolbox and double-click flag on, all three
    /// MemType values "normal", an empty PeriodMemKey, and UseLocalSelected, DefaultCandle and
    /// UpdateIndicatorBySecurityConf off.
    /// </summary>
    public class ChartDisplayContext
    {
        public bool ToolBoxShow { get; set; } = true;

        public bool ToolBoxToogleShow { get; set; } = true;

        public bool ToolBoxMultiPeriodShow { get; set; } = true;

        public bool ToolBoxF10Show { get; set; } = true;

        public bool DoubleClickTrendJump { get; set; } = true;

        public bool DoubleClickCandleJump { get; set; } = true;

        public string KlineZoomMemType { get; set; } = "normal";

        public string DeputyMemType { get; set; } = "normal";

        public string PeriodMemType { get; set; } = "normal";

        public string PeriodMemKey { get; set; } = "";

        public bool UseLocalSelected { get; set; } = false;

        public bool DefaultCandle { get; set; } = false;

        public bool UpdateIndicatorBySecurityConf { get; set; } = false;
    }
}
