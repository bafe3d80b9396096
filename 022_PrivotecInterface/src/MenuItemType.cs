namespace Privotec.Interface
{
    /// <summary>
    /// Context menu entries for the chart; Separator is 0, so a default item is a separator.
    /// </summary>
    public enum MenuItemType
    {
        Separator,
        PlaceOrder,         //下单
        ConditionOrder,     //条件单
        AddFavourite,
        RemoveFavourite,
        AddBlock,
        Position,
        LimitUpAxis,
        Auction,
        OverLap,
        RiseType,
        StockNotes,
        OwningBlock,
        StockWarn,
        DrawLineWarn,
        AverigeShowOrHide,
        AverageLineSetting,
        ChuQuan,
        KLineType,
        ChangeAxisY,
        ChartSetting,
        IndicatorModify,
        AxisOverTurn,
        TrendAxisType,
        CandleYaxisPosition,
        TrendBSMark,
        CandleBSMark,
        FunctionVisibleSetting,
        LocateCandle,
        DeleteDiyArbitrage, //自定义套利菜单：删除自定义套利品种
        EditDiyArbitrage, //自定义套利菜单：编辑自定义套利品种
        TradeDiyArbitrage, //自定义套利菜单：交易自定义套利品种
        /// <summary>
        /// These items drive the history replay drag and the strategy backtest actions.
        /// </summary>
        ReplayTimeJump,//历史回放拖拽
        StrategyBacktesting // 策略模拟
    }
}
