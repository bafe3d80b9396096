/*
 * Lists the chart components, tools and page panels that chart code names by type, for example
 * through KeyResultArgs. No member has an explicit value, so each integer follows declaration
 * order, from AuctionControl at 0 onward. Inserting or moving a member therefore renumbers every
 * member after it.
 */
namespace Privotec.Interface
{
    public enum ComponentType
    {
       //--------绘图区工具
       //-----------集合竞价线段工具
       AuctionControl,

        //行业板块增减平          
        BussinessLine,

        //-----------委托下单价工具
        OrderPriceLine,

        //-----------筹码分布
        ChipsDistribution,

       //----------------画线工具编辑器绘线子旗标题---------------
        DrawLineEditor,
        //----------------画线工具展示器绘线子旗标题---------------
        DrawLineDisplay,

        //-----------图上浮动工具
        FloatWindow,

        //--------持仓线
        FutPositionLine,

        //--------历史分时
        HistoryTrend,

        //--------历史分时通讯器
        HistoryTrendCommunicator,

        //--------指标管理器
        IndicatorManagement,

        //--------指标参数设置器
        IndicatorSetting,

        //--------涨跌停
        LimitUpAndDown,

        //--------叠加
        Overlapping,

        //--------叠加标题
        OverlapTile,

        //--------坐标管理
        CoordinateManager,

        //--------切换Y轴
        ChangeAxisY,

        //--------显示盘口
        ShowCap,

        //--------最新价
        LastPriceTag,

        //--------分时最新价标签
        TrendLatestPriceTag,

        //--------倒计时
        CountDown,

        //--------昨日收盘价标签
        PreCloseTag,

        //蜡烛图 以及回测图---均线的显示隐藏控制
        KAverigeShowOrHide,

        //---------K线均线设置
        KAverageLineSetting,

        //---------判断当前浮动窗口是否允许拖动移动
        AllowFloatWinDrag,

        //--------锚定虚拟时间的点
        ChuFuQuan,

        //--------计算K线拖拽的区间
        IntervalStatistics,

        //---------K线类型
        KLineType,
        //---------涨幅
        RiseType,

        //--------标记交易时间段
        TimeAreaShadow,

        //--------刀子标记时间
        LocateCandleTimeShadow,

        //--------显示历史蜡烛时间的粗体竖线
        CandleTimeBelt,


        //-------------------当前指标菜单--------修改
        CurrentIndicatorMofidy,

        //--------指标标题
        IndicatorTitle,
        //------------测量工具
        MeasurementTool,
        //---------蜡烛图K线上摸下打上显示交易点
        CandleMark,
        //----------蜡烛图K线上摸下打上显示价位
        TrendBuySellMark,
        //---------蜡烛图K线上摸下打上显示交易点
        CandleBuySellMark,

        //-------------进度条
        ProgressBar,


        //-------------回放功能
        QuoteReplayMark,
        /// <summary>
        /// These two follow QuoteReplayMark directly, so a member added above them shifts their
        /// numbers as well.
        /// </summary>
        QuoteReplayUnsupportPeriod,
        QuoteReplayUnsupportedSecurity,

        //数据类型最小时间标识
        TrendTimeMark,

       // Names callers use that match no member above.
       Line,
       /// <summary>
       /// The members from here on have no comments of their own but are ordinary members. Their
       /// numbers continue on from TrendTimeMark, so anything that stores the number rather than
       /// the name depends on this order.
       /// </summary>
       PriceVolume,
       Distribution,
       PriceClose,
       Pressure,
       Average,
       PriceVolumeIncreace,
       PriceVolumeAverage,
       ScrollJobber,
       FiveOrders,
       MainAccurateBuySell,
       NewLineChart,
       KLineChart,
       KSmoothLineChart,
       RSRSChart,
       Statistics,
       SimpleBB,
       CirclePainting,
       IntelligentChange,
       WVAD,
       TwoLineChart,
       DeepTwoLineChart,
       TwoLineChartForBand,
       /// <summary>
       /// Enum member names are case-sensitive, so these lowercase names must be matched exactly
       /// when a string is parsed by name, unless a case-insensitive Enum.Parse overload is used.
       /// </summary>
       crosshair,
       option_indicator_setter,
       future_indicator_switcher,
       fushing_ten,

       // the market pages' optional panels (FuncComponentConfigManager)
       CandleChart, CandlePage_BigWindow, CandlePage_Scrape, CirculationStabilityDistribute, ConceptPlateInfo, ConceptRank, CreditPosition, Dapanliangli, FundCumulativeParticipationChart, FundCumulativeParticipationKline, FundNetInflow, FundPosition, FundVelocity, HKLineBoard, HorizontalMenu, HuaHongAiGu, ImportantInfor, IndicatorCombination, IndustryFundFlowTreeMap, KlineCurrentPrice, Kline_DapanZhibiao, LimitUpAndFallCountTrend, LimitUpThermometer, NewFXLX, ParticipantLongShortPositionAmounts, RemindWarm, RiseFallDistribute, TickChart, TouTiKuang, UpDownsTrend, ZhangDieKuang,
    }
}
