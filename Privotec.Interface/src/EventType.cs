/*
 * Enumerates the notification kinds that chart components exchange. An IChartFunction receives one
 * through OnNotifyCustomizedEvent together with an EventArgs, and names the kinds it wants in its
 * NeededEvents list. The kinds cover chart size and visibility, data feed start and stop, mouse
 * and keyboard input, drawing-line commands, pushed trend, candle and tick data, indicator and
 * overlay management, candle time location and quote replay state. No member has an explicit
 * value, so each is numbered by its position from zero, and inserting or moving a member renumbers
 * every later one.
 */
namespace Privotec.Interface
{
    /// <summary>
    /// New members appended at the end leave the numbers of existing members unchanged.
    /// </summary>
    public enum EventType
    {
        /// <summary>
        /// Size and visibility each have a master-chart member and a deputy-chart member, so a
        /// subscriber that cares about both charts names both.
        /// </summary>
        MasterChartSizeChanged,
        DeputyChartSizeChanged,
        StartDataFeed,
        StopDataFeed,
        SecurityChanged,
        Loaded,
        MasterChartIsVisibleChanged,
        DeputyChartIsVisibleChanged,
        CancleAllRegister,
        CancleEventSubscribe,
        ReplotIndicator,
        /// <summary>
        ///交换十字光标状态
        /// </summary>
        IsChangeCrossLineStatus,
        /// <summary>
        /// 画线截图
        /// </summary>
        DrawLineScreenShot,
        DrawLineNotifyPeriodChanged,
        DrawLineNotifySecurityChanged,
        MouseWheel,
        /// <summary>
        /// Mouse input is split by chart and by action. The deputy chart has only down, up and
        /// double-click members, with no move or right-button counterpart.
        /// </summary>
        MasterChartMouseRightButtonDown,
        MasterChartMouseDown,
        MasterChartMouseUp,
        MasterChartMouseMove,
        MasterChartMouseDoubleClick,
        DeputyChartMouseDown,
        DeputyChartMouseUp,
        DeputyChartMouseDoubleClick,
        Esc,
        Back,
        KeyDown,
        ChartGroupThemeColorChanged,
        //数据区已经加载了的
        CrossTimeChanged,
        CandleXAxisChange,
        YRangeChanged,
        RelativePositionChanged,
        /// <summary>
        /// Pushed market data comes as three distinct kinds, one each for trend, candle and tick
        /// data.
        /// </summary>
        TrendPushed,
        CandlePushed,
        TickPushed,
        HideCrossLine,

        OpenIndicatorManage,
        OpenIndicatorSetting,

        /// <summary>
        /// The overlay members cover open, add, delete, reset and load as separate kinds.
        /// </summary>
        VarityOverlappingOpen,
        VarityOverlappingAdded,
        VarityOverlappingDeleted,
        VarityOverlappingReset,
        VarityOverlappingLoad,

        OverlapTitleType,//叠加品种的品种名字显示类型更改（显示品种名或者简称，根据屏幕宽度）

        AuctionSet,
        AuctionRefresh,

        LimitUpDownCoordinateSet,

        OpenHistoryTrend,
        HistoryTrendStateSet,

        LimitUpAnalysisNoticeSet,

        //主图
        //切换坐标轴
        ChangeAxisY,
        //均线显示或隐藏
        KAverigeShowOrHide,
        //均线设置
        KAverageLineSetting,
        DeleteLine,
        //复权
        ChuFuQuan,
        //区间统计
        IntervalStatistics,
        /// <summary>
        /// Replot requests are split by view (trend or candle) and by scope (main chart or all
        /// charts), which gives four members.
        /// </summary>
        TrendReplotMain,
        CandleReplotMain,
        TrendReplotAllChart,
        CandleReplotAllChart,
        ClearIntervalStatistics,
        /// <summary>
        /// 隐藏显示十字光标竖线
        /// </summary>
        SetCursor,
        /// <summary>
        /// 时间区域
        /// </summary>
        TimeAreaShadow,

        KLineType,
        RiseAndFallModeConfig,
        /// <summary>
        /// new my language
        /// </summary>
        //修改指标设置
        ModifyIndicatorSetting,
        OpenMyLanguageModifyWindow,

        /// <summary>
        /// 普通图中应用指标图功能
        /// </summary>
        SetIndicateChartFunction,

        /// <summary>
        /// 多周期时切换周期，当前屏正常显示，跨周期的线，当前周期不显示，提示用户去要看的周期重新画。
        /// 此功能考虑不做提供菜单切换。
        /// </summary>
        CrossPeriodDrawlineRedraw,
        /// <summary>
        /// Seven drawing-line commands follow, one member per command.
        /// </summary>
        DrawlineUndo,
        DrawlineCopy,
        DrawlineHide,
        DrawlineDelete,
        DrawlineLock,
        DrawlineShowProperty,
        DrawlineContinue,

        /// <summary>
        /// 操盘线起源于行情市场的磁场分析图技术及直线段理论。起到自动侦测行情拐点的效果。
        /// </summary>
        MeasuretmentTool,

        /// <summary>
        /// 指标图标题的复杂文本点击事件
        /// </summary>
        IndicatorTitle,

        #region 组件关联的快捷键

        /// <summary>
        /// 组件关联的快捷键，点按某个按钮（或菜单选项、选项卡标题）时
        /// 再按其它字母，快速调用指定功能
        /// </summary>
        ComponentHotKey,

        #endregion 组件关联的快捷键

        /// <summary>
        /// 取消图表功能的选中状态
        /// </summary>
        CancelChartFunctionState,

        /// <summary>
        /// 多日分时时的全切换事件
        /// </summary>
        MultiTrendChanged,

        /// <summary>
        /// 基于某一切换方案时点切换
        /// </summary>
        MultipleTrendTimeMarkChanged,

        /// <summary>
        /// 定位K线到某个时间
        /// </summary>
        LocateCandleTime,

        /// <summary>
        /// 定位后显示阴影
        /// </summary>
        LocateCandleTimeShadow,

        /// <summary>
        /// 显示时间带
        /// </summary>
        ShowCandleTimeBelt,

        /// <summary>
        /// 缓存更新
        /// </summary>
        CacheCandleTimeUpdateHandler,

        /// <summary>
        /// CandleTimeBelt 请求数据
        /// </summary>
        IsRequestingCandleByCandleTimeBelt,

        /// <summary>
        /// 设置请求数据范围
        /// </summary>
        SetCandleRangeByCandleTimeBelt,

        /// <summary>
        /// 向控件及控件显示服务推送打标记的消息
        /// </summary>
        QuoteReplayMark,

        /// <summary>
        /// 回放功能不支持的周期时
        /// </summary>
        QuoteReplayUnsupportPeriod,

        /// <summary>
        /// 回放功能不支持的合约类型时
        /// </summary>
        QuoteReplayUnsupportedSecurity,

        /// <summary>
        /// 推送回放状态信息
        /// </summary>
        QuoteReplayStatusChanged,
    }
}
