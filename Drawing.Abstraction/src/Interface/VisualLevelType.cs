namespace Drawing.Abstraction.Interface
{
    /// <summary>
    /// UIElement 层级表示：此处越靠前的代表层级越低
    /// </summary>
    public enum VisualLevelType
    {
        /// <summary>
        /// 坐标网格线
        /// </summary>
        CoordinateGridLine,

        /// <summary>
        /// 坐标轴
        /// </summary>
        CoordinateAxis,

        /// <summary>
        /// 个股自身
        /// </summary>
        Main,

        /// <summary>
        /// 叠加区域
        /// </summary>
        OverLap,

        /// <summary>
        /// 副图背景
        /// </summary>
        IndicatorBackground,

        /// <summary>
        /// 副图柱状图
        /// </summary>
        IndicatorBarShape,

        /// <summary>
        /// 副图折线图（包括区域图 多空线 中线 注水线 dpoint 标志 ）
        /// </summary>
        Indicator,

        /// <summary>
        /// 副图字符公式显示
        /// </summary>
        IndicatorTextShape,

        /// <summary>
        /// 好来智 指示点和格子
        /// </summary>
        HLZ,

        /// <summary>
        /// 背景色
        /// </summary>
        Background,

        /// <summary>
        /// drawLine 每一个
        /// </summary>
        DrawLine,

        /// <summary>
        /// 峰（my预测...得到的多个点）
        /// </summary>
        ShowCap,

        /// <summary>
        /// 距离开盘的倒计时颜色块
        /// </summary>
        CountDown,

        /// <summary>
        /// 挂单实时显示线颜色
        /// </summary>
        RestingLine,

        /// <summary>
        /// 区间统计各个
        /// </summary>
        IntervalStatistics,

        /// <summary>
        /// 最后价格所在的那一竖条线
        /// </summary>
        LastPriceTag,

        /// <summary>
        /// 前收线 所有线最底层
        /// </summary>
        PreCloseLine,

        /// <summary>
        /// 止损线 pointCT的那些颜色
        /// </summary>
        StopLineDif,
        HistoryTool,
        Middle = DrawLine,
    }

    /// <summary>
    /// UIElement 层级表示：此处越靠前的代表层级越低
    /// </summary>
    public enum VisualType
    {
        /// <summary>
        /// Declaration order is the layer order, earlier members drawing lower, so reordering
        /// members changes what covers what.
        /// </summary>
        Main,

        /// <summary>
        /// Sits directly above Main in the layer order.
        /// </summary>
        Title,

        /// <summary>
        /// 推图
        /// </summary>
        Push,

        /// <summary>
        /// Placed between Push and DrawLine, so drawing tools render over it.
        /// </summary>
        External,

        /// <summary>
        /// 画线工具
        /// </summary>
        DrawLine,

        /// <summary>
        /// 叠加
        /// </summary>
        OverLap,

        /// <summary>
        /// 主图指标公式
        /// </summary>
        MainCustomIndicator,

        /// <summary>
        /// Last member, so it draws above every other visual type.
        /// </summary>
        ViceCustomIndicator,
        Grip,
        DrawingVisual = DrawLine
    }
}
