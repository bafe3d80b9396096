namespace Privotec.Interface
{
    /// <summary>
    /// Regions of a chart view.
    /// </summary>
    public enum VisualType
    {
        /// <summary>
        /// 主视图区域
        /// </summary>
        Main,

        /// <summary>
        /// 标题栏区域
        /// </summary>
        Title,

        /// <summary>
        /// 推送区域：K线上方在此处提示买卖信息
        /// </summary>
        Push,

        /// <summary>
        /// 外部区域
        /// </summary>
        External,

        /// <summary>
        /// 绘图区域：除区间统计（外部区域），除多周期（多周期区域），划线类都区产生的图形图层
        /// </summary>
        DrawLine,

        /// <summary>
        /// 叠加区域
        /// </summary>
        OverLap,

        /// <summary>
        /// These two areas hold user-defined indicators for the main chart and the sub chart.
        /// </summary>
        MainCustomIndicator,//主图自定义指标

        ViceCustomIndicator,//副图自定义指标

    }
}
