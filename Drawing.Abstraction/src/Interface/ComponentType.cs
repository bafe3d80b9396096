/*
 * Names the chart components, numbered implicitly from 0 in declaration order, so inserting a
 * member shifts the value of every member after it.
 */
namespace Drawing.Abstraction.Interface
{
    public enum ComponentType
    {
        AuctionControl,
        BussinessLine,
        OrderPriceLine,
        ChipsDistribution,
        DrawLineEditor,
        DrawLineDisplay,
        FloatWindow,
        FutPositionLine,
        HistoryTrend,
        IndicatorManagement,
        IndicatorSetting,
        LimitUpAndDown,
        Overlapping,
        OverlapTile,
        CoordinateManager,
        ChangeAxisY,
        ShowCap,
        LastPriceTag,
        TrendLatestPriceTag,
        CountDown,
        PreCloseTag,
        KAverigeShowOrHide,
        KAverageLineSetting,
        AllowFloatWinDrag,
        ChuFuQuan,
        IntervalStatistics,
        KLineType,
        RiseType,
        TimeAreaShadow,
        CurrentIndicatorMofidy,
        IndicatorTitle,
        MeasurementTool,
        CandleMark,
        TrendBuySellMark,
        CandleBuySellMark,

        // The tools' names for the components above.
        DrawLine = DrawLineEditor,
        /// <summary>
        /// MeasureTool, like DrawLine above, shares its value with an earlier member, so the two
        /// names compare equal and ToString may print either one.
        /// </summary>
        MeasureTool = MeasurementTool
    }
}
