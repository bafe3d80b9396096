namespace Privotec.Interface
{
    /// <summary>
    /// Chart drawing layers; the comments say DrawLine must stay on the top layer.
    /// </summary>
    public enum VisualLevelType
    {
        /// D:
        /// 坐标背景网格线
        /// </summary>
        CoordinateGridLine,

        /// E:
        /// 坐标轴
        /// </summary>
        CoordinateAxis,

        /// L:
        /// 主图层
        /// </summary>
        Main,

        /// J:
        /// 叠加图
        /// </summary>
        OverLap,

        /// B:
        /// 指标背景
        /// </summary>
        IndicatorBackground,

        /// C:
        /// 指标柱状图
        /// </summary>
        IndicatorBarShape,

        /// A:
        /// 指标
        /// </summary>
        Indicator,

        /// F:
        /// 指标文字
        /// </summary>
        IndicatorTextShape,

        //换流站
        HLZ,


        /// N:
        /// 组件的背景
        /// </summary>
        Background,

        /// W:
        /// 划线图层。这个必须放在最顶层。
        /// </summary>
        DrawLine,

        /// Q:
        /// 封单显示
        /// </summary>
        ShowCap,

        /// G
        /// 倒计时
        /// </summary>
        CountDown,

        /// H
        /// 挂单显示
        /// </summary> 
        RestingLine,

        ///I
        ///区间统计
        IntervalStatistics,

        //K 最新价的线条
        LastPriceTag,

        //POP 昨收价格的线条
        PreCloseLine,

        /// L
        /// 止损线条提示
        /// </summary>
        StopLineDif,

        /// M
        /// k线定位(需求已经废弃)
        /// </summary>
        LocateCandleShadow,

        // Names callers use that match no member above.
        unknow,
        cover_api,
        cover_api_none_ahead,
        cover_index,
        cover_light,
        cross,
        adornment,
        ground_detect_dispose,
        ground_index_boll,
        ground_index_kdj,
        ground_index_macd,
        ground_index_rsi,
        ground_index_sar,
        ground_k,
        ground_ma,
        ground_others,
        mouse_guide,
        tip,

        // Callers' names for the members above.
        background = Background
    }
}
