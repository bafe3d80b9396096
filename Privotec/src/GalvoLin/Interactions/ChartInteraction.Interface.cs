namespace GalvoLin.Interactions
{
    /// <summary>
    /// 定义图表支持的交互行为
    /// </summary>
    public interface ChartInteractionConfiguarable
    {
        /// <summary>
        /// These flags and Tip can be set, but Cross has only a getter, so the cross object cannot
        /// be replaced through this interface.
        /// </summary>
        public bool TryDataInBounds { get; set; }
        /// <summary>
        /// 是否支持十字线显示
        /// </summary>
        public bool IsCrossShow { get; set; }
        /// <summary>
        /// 是否支持提示框显示
        /// </summary>
        public bool IsToolTipShow { get; set; }

        /// <summary>
        /// 由图表显示的十字线对象
        /// </summary>
        public CrossVisual Cross { get; }

        /// <summary>
        /// 提示框的行为
        /// </summary>
        public ToolTip Tip { get; set; }
    }
}
