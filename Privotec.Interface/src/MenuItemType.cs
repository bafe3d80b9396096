/*
 * Identifies context actions for menu items. The first block runs from Separator to
 * StrategyBacktesting; a lowercase block of names with no matching member follows it, and
 * separator is an alias at the end. Every value is implicit except the alias, so inserting a
 * member anywhere shifts the integers of everything after it.
 */
namespace Privotec.Interface
{
    public enum MenuItemType
    {
        /// <summary>
        /// Separator is 0. The separator alias at the end shares that value, because C# names are
        /// case-sensitive and count as two identifiers for one entry.
        /// </summary>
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
        ReplayTimeJump,//历史回放拖拽
        /// <summary>
        /// StrategyBacktesting is 33. The lowercase members that follow continue the numbering,
        /// starting with add_self_bx at 34.
        /// </summary>
        StrategyBacktesting, // 策略模拟

        // Names callers use that match no member above.
        add_self_bx,
        adjust_fq,
        adjust_k_line,
        child_frame,
        enable_focus_on_new_bar,
        enable_indicator_panel,
        enable_show_full_chart_chb,
        enable_zooming,
        export_data,
        gallery,
        goto_f9,
        keyboard_elf,
        layout,
        magnifier,
        msg_share,
        n_period,
        new_specific_bar_autofocus,
        outside_disk_abnormity,
        period_link,
        refresh_data,
        restore_chart,
        restore_default_chart,
        set_current_to_default,
        set_enable_cross_line,
        set_statistic_line,
        setting,
        show_period_standard_valuation_table,
        stop_portfolio_linkage,
        time_jump_all,
        time_jump_current,
        /// <summary>
        /// windowpage_max is 64, the highest value in the enum.
        /// </summary>
        windowpage_max,

        // Callers' names for the members above.
        separator = Separator
    }
}
