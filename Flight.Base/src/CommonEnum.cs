using System.ComponentModel;
using ProtoBuf;

namespace Flight.Base;

/// <summary>
/// 处理 0 位 图标以及 数值 为零
/// </summary>
public enum ChartConfigEunm
{
    /// <summary>
    /// 开盘状态
    /// </summary>
    OpeningStatus = 0,

    /// <summary>
    /// 十字线
    /// </summary>
    Crosshairs = 1,

    /// <summary>
    /// 最新标记价格
    /// </summary>
    LatestMarkedPrice = 2,

    /// <summary>
    /// 收盘价
    /// </summary>
    CloseingPrice = 3,

    /// <summary>
    /// 涨停价
    /// </summary>
    PriceRiseLimit = 4,

    /// <summary>
    /// 跌停价
    /// </summary>
    PriceDropLimit = 5,

    //6不用了

    /// <summary>
    /// 波高波低
    /// </summary>
    WaveHighLow = 7,

    /// <summary>
    /// 倒计时状态
    /// </summary>
    CountDownStatus = 8,

    /// <summary>
    /// 趋势均价状态
    /// </summary>
    TrendAverageStatus = 9,

    /// <summary>
    /// K线柱间距
    /// </summary>
    KLineGap = 11,

    /// <summary>
    /// K线类型
    /// </summary>
    KLineType = 14,

    /// <summary>
    /// 趋势线
    /// </summary>
    TrendLine = 15,

    /// <summary>
    /// 成本线
    /// </summary>
    CostLine = 17,

    /// <summary>
    /// 涨跌模式
    /// </summary>
    RiseAndFallMode = 19,

    /// <summary>
    /// 涨跌停坐标
    /// </summary>
    PriceLimitCoordinates = 20,

    /// <summary>
    /// 集合竞价
    /// </summary>
    CallAuction = 21,

    /// <summary>
    /// 坐标切换
    /// </summary>
    CoordinateSwitch = 22,

    /// <summary>
    /// 坐标翻转状态
    /// PCA坐标翻转
    /// </summary>
    CoordinateFlipStatus = 23,
    /// <summary>
    /// K线参数
    /// </summary>
    KLineParameter = 26,

    /// <summary>
    /// 预警线
    /// </summary>
    ShowWarningLine = 27,

    /// <summary>
    /// 多周期趋势图最后一根K线的记忆
    /// </summary>
    MultiTrendMemory = 29,

    /// <summary>
    /// 多周期趋势图最后一根K线的记忆
    /// </summary>
    MultiTrendTimeMark = 70,

    /// <summary>
    /// K线缩放比例记忆
    /// </summary>
    KLineZoomIndexMemory = 30,


    /// <summary>
    /// K线类型默认
    /// </summary>
    KLineTypeDefault = 31,

    /// <summary>
    /// K线副轴翻转
    /// </summary>
    KLineAxisOverTurn = 33,

    /// <summary>
    /// K线副轴翻转
    /// </summary>
    KLineDeputyAxisOverTurn = 34,

    /// <summary>
    /// 趋势轴类型
    /// </summary>
    TrendAxisType = 35,

    /// <summary>
    /// K线面板的分隔符
    /// </summary>
    KLineSeparatorVisible = 36,

    /// <summary>
    /// K副图也分割
    /// </summary>
    KLineHorSplitter = 37,

    /// <summary>
    /// 鼠标左键控制十字线显隐
    /// </summary>
    MouseLeftControlCrosshairsShowOrHide = 38,

    /// <summary>
    /// K线轴位置
    /// </summary>
    KLineAxisPosition = 39,

    /// <summary>
    /// K线左侧坐标
    /// </summary>
    KLineLeftAxisShow = 40,

    /// <summary>
    /// K线右侧坐标
    /// </summary>
    KLineRightAxisShow = 41,

    /// <summary>
    /// 止盈
    /// </summary>
    StopProfit = 42,

    /// <summary>
    /// 止损
    /// </summary>
    StopLoss = 43,

    /// <summary>
    /// 水印浮动框开关
    /// </summary>
    KLineWaterMarkVisible = 44,

    /// <summary>
    /// 画线续画
    /// </summary>
    CrossperiodDrawlineEnable,
    /// <summary>
    /// 十字线浮(10)
    /// </summary>
    CrossFloat = 10,
    /// <summary>
    /// 浮动框类型
    /// </summary>
    FloatType = 46,


    /// <summary>
    /// 股价线填充颜色
    /// </summary>
    FloatBrush,

    /// <summary>
    /// 浮动框033
    /// </summary>
    FloatWidth,


    /// <summary>
    /// 浮动框透明度
    /// </summary>
    FloatOpacoty,

    /// <summary>
    /// Institution机构单标记
    /// </summary>
    KLineMode,

    /// <summary>
    /// 交割月标记
    /// </summary>
    SwapMonthMark,

    /// <summary>
    /// 趋势图买卖标记
    /// </summary>
    TrendBSMark,

    /// <summary>
    /// K线图买卖标记
    /// </summary>
    CandleBSMark,

    /// <summary>
    /// K线右键画线开仓社区
    /// </summary>
    OpenCommunityByDrawline,

    /// <summary>
    /// 买入(买多)挂单线
    /// </summary>
    BuyLongPendingOrderLine,

    /// <summary>
    /// 卖出(买空)挂单线
    /// </summary>
    SellShortPendingOrderLine,

    /// <summary>
    /// 平仓挂单线
    /// </summary>
    CloseOutPendingOrderLine,

    /// <summary>
    /// 买入(买多)条件单线
    /// </summary>
    BuyLongConditionLine,

    /// <summary>
    /// 卖出(买空)条件单线
    /// </summary>
    SellShortConditionLine,

    /// <summary>
    /// 平仓条件单线
    /// </summary>
    CloseOutConditionLine,

    /// <summary>
    /// 反手条件单线
    /// </summary>
    ReverseConditionLine,

    /// <summary>
    /// 委托线
    /// </summary>
    OrderPriceLine,

    /// <summary>
    /// 最新价标签
    /// </summary>
    LatestPriceLabel,

    /// <summary>
    /// 买卖价标签
    /// </summary>
    BuySellPriceLabel,

    /// <summary>
    /// 趋势最新价闪动标记
    /// </summary>
    TrendLatestPriceFlashing,

    /// <summary>
    /// 趋势最新价线
    /// </summary>
    TrendLatestPriceLine,

    /// <summary>
    /// 自定义周期画线
    /// </summary>
    DrawLineDiyPeriodRange = 68,
    /// <summary>
    /// Value 69. Value 67 is not assigned anywhere in this enum, and 70 is already taken by
    /// MultiTrendTimeMark.
    /// </summary>
    DrawLineFixPeriodRange = 69,

    /// <summary>
    /// Explicit 101, set well apart from the chart option values below 71.
    /// </summary>
    IndicatorPanel = 101,
    // the price mode the quote hub follows: rise and fall against the previous settlement or close
    BOSS_PriceAxisMode = RiseAndFallMode,
}


/// <summary>
/// Defualt is value 0, the value of an unset field.
/// </summary>
public enum ChartGroupBusType
{
    Defualt,

    /// <summary>
    /// 行情图表组
    /// </summary>
    QuotationChartGroup,

    /// <summary>
    /// 自定义名分
    /// </summary>
    DiyPageGroup,

    /// <summary>
    /// 多标的
    /// </summary>
    MultiStockPage,

    /// <summary>
    /// 多周期
    /// </summary>
    MultiPeriod,

    /// <summary>
    /// Value 5, which comes implicitly from its position. Inserting a member above it shifts this
    /// value and HistoryTrend.
    /// </summary>
    SmallChartGroup,

    /// <summary>
    /// 历史分时复盘
    /// </summary>
    HistoryTrend,

    SmallChart = SmallChartGroup,

    /// <summary>
    /// 指标和拆单统计 (they keep their own multi-day count)
    /// </summary>
    Statistics,

    // the chart groups Product.Base's main chart group and its hosts name
    Futures, Trend, MainChart, WarningCenter, BOTH, InBiGuan,
    Indicator = Statistics, Diy = DiyPageGroup, DIY = DiyPageGroup, DiyGroup = DiyPageGroup, UserDefine = DiyPageGroup,
    Quotation = QuotationChartGroup, Quote = QuotationChartGroup, MutilPeriodGroup = MultiPeriod, Quote_Trend_MultiPeriod = MultiPeriod, 自定义 = DiyPageGroup,
}

/// <summary>
/// AllAvaliable is 0 and so is the default. The Description text is the label for each choice.
/// </summary>
public enum ClosePositionVolumeType
{
    [Description("该合约全部可用持仓")]
    AllAvaliable,

    [Description("该合约默认手数")]
    Default,
    [Description("该合约全部可用持仓")] AvailableVolume = AllAvaliable,
    [Description("该合约默认手数")] HoldingVolume = Default,
    [Description("该合约全部可用持仓")] ClosableVol = AllAvaliable,
    [Description("该合约默认手数")] TotalPosition = Default, [Description("该合约全部可用持仓")] CanClosePosition = AllAvaliable,
}

/// <summary>
/// protobuf-net writes these enums as integers. ProtoEnum Name only affects generated schema names.
/// Values run implicitly from 0, so reordering or inserting members changes what goes over the
/// wire.
/// </summary>
[ProtoContract]
public enum ConditionEntry
{
    [ProtoEnum(Name = "All")]
    All = 0,

    [ProtoEnum(Name = "Price")]
    Price,

    [ProtoEnum(Name = "Time")]
    Time,

    [ProtoEnum(Name = "DynamicTrack")]
    DynamicTrack,

    [ProtoEnum(Name = "BreakEvent")]
    BreakEvent,

    [ProtoEnum(Name = "StopOpen")]
    StopOpen,

    [ProtoEnum(Name = "ConditionAddStopOrder")]
    ConditionAddStopOrder,

    [ProtoEnum(Name = "AutoStop")]
    AutoStop,

    [ProtoEnum(Name = "Reverse")]
    Reverse,

    [ProtoEnum(Name = "Option")]
    Option,

    [ProtoEnum(Name = "Reposition")]
    Reposition,

    [ProtoEnum(Name = "SerialOption")]
    SerialOption,

    /// <summary>
    /// Implicit value 12. It has no ProtoEnum name, unlike the others, so a generated schema uses
    /// the member name.
    /// </summary>
    MaFuture,
    // the cloud list's condition_type codes (Product.Data's DpConditionSwitchHandler)
    Type_0 = All, Type_1 = Price, Type_2 = Time, Type_3 = DynamicTrack, Type_4 = BreakEvent, Type_5 = StopOpen, Type_6 = ConditionAddStopOrder,
    Type_7 = AutoStop, Type_8 = Reverse, Type_9 = Option, Type_10 = Reposition, Type_11 = SerialOption, Type_12 = MaFuture,
}

/// <summary>
/// Values are explicit and have gaps (7 to 9, 11, 12). Keep those values unused unless both ends
/// are updated together.
/// </summary>
[ProtoContract]
public enum ConditionStatus
{
    /// <summary>
    /// 条件单运行
    /// </summary>
    [Description("运行中"), ProtoEnum(Name = "Running")]
    Running = 0,

    /// <summary>
    /// 条单已经暂停
    /// </summary>
    [Description("已暂停"), ProtoEnum(Name = "Paused")]
    Paused = 1,

    /// <summary>
    /// 条件单已经触发 
    /// </summary>
    [Description("已触发"), ProtoEnum(Name = "Triggered")]
    Triggered = 2,

    /// <summary>
    /// 条件单已经取消
    /// </summary>
    [Description("已取消"), ProtoEnum(Name = "Canceled")]
    Canceled = 3,

    /// <summary>
    /// 条件单已经失效
    /// </summary>
    [Description("已过期"), ProtoEnum(Name = "Expired")]
    Expired = 4,

    /// <summary>
    /// 条件单无效
    /// </summary>
    [Description("错误"), ProtoEnum(Name = "Error")]
    Error = 5,

    /// <summary>
    /// 条件单无效
    /// </summary>
    [Description("委托错误"), ProtoEnum(Name = "OrderError")]
    OrderError = 6,

    /// <summary>
    /// The values from 10 up are a separate group numbered after the error states, with no
    /// Description text.
    /// </summary>
    [ProtoEnum(Name = "Valid")]
    Valid = 10,

    [ProtoEnum(Name = "HasOrder")]
    HasOrder = 13,

    [ProtoEnum(Name = "Disabled")]
    Disabled = 14,

    [ProtoEnum(Name = "Deleted")]
    Deleted = 15,

    [ProtoEnum(Name = "Unverified")]
    Unverified,
    // No second names: the stop and condition grids show a status by its description, or its
    // name where it has none, and compare the row text with it. No known values for
    // these (values chosen here; the condition server's trade states; the filters' all-states entry):
    PartTraded = 17, AllTraded = 18, NotTraded = 19, PartCanceled = 20,
    [Description("全部")] 全部 = 21,
}

[ProtoContract]
public enum ConditionType
{
    [Description("价格条件单"), ProtoEnum(Name = "Price")]
    Price = 0,
    [Description("时间条件单"), ProtoEnum(Name = "Time")]
    Time,
    [Description("时间价格条件单"), ProtoEnum(Name = "TimePrice")]
    TimePrice,
    [Description("时间条件单"), ProtoEnum(Name = "TimeOpenTrade")]
    TimeOpenTrade,
    // Flight.BusinessModule's risk check: a price order keeps its price in Condition, a time-price one in ConditionAdded
    [Description("价格条件单")] PriceLowerThanEqual = Price, [Description("时间价格条件单")] PriceHigherThanEqual = TimePrice,
    [Description("价格条件单")] PriceCondition = Price,
    [Description("时间价格条件单")] PriceAndTime = TimePrice, DelayTime = 4, // Flight's CondiConvert
    // Product.Data's condition orders: a price (f108/f109), a time (f181), a time-and-price (f1812) and an opening (f64) trigger
    [Description("价格条件单")] Direct = Price, [Description("时间条件单")] Hang = Time, [Description("时间价格条件单")] HangAndDirect = TimePrice, Open = DelayTime,
    // Flight.Product's condition window: a time trigger with an added price, an opening-time trigger
    [Description("时间价格条件单")] TimeAdded = TimePrice, [Description("时间条件单")] OpenTradeTime = TimeOpenTrade,
    LimitStop = 5, // the stop settings' order-price list; no known value (value chosen here)
}

public enum DataGridName
{
    /// <summary>
    /// 持仓明细
    /// </summary>
    Reposition,
    SmartTrade,
    // the grid names Flight.Product's strategy and reposition grids save their columns under
    StrategyManageControl, RePositionManageControlDataGrid,
}

/// <summary>
/// Values run implicitly 0 to 5 in declaration order, and Unknow is the unset default. Adding a
/// member anywhere but the end renumbers the ones after it.
/// </summary>
[ProtoContract]
public enum ExecOrderStatus
{
    /// <summary>
    /// 未知
    /// </summary>
    [Description("未知"), ProtoEnum(Name = "Unknow")]
    Unknow = 0,

    /// <summary>
    /// 发送(提交)
    /// </summary>
    [Description("已发"), ProtoEnum(Name = "Sended")]
    Sended,

    /// <summary>
    /// 报成功(交易所确认)
    /// </summary>
    [Description("已报"), ProtoEnum(Name = "Accepted")]
    Accepted,

    /// <summary>
    /// 撤单
    /// </summary>
    [Description("已撤单"), ProtoEnum(Name = "Cancelled")]
    Cancelled,

    /// <summary>
    /// 报单失败
    /// </summary>
    [Description("已拒绝"), ProtoEnum(Name = "Rejected")]
    Rejected,

    /// <summary>
    /// 执行成功
    /// </summary>
    [Description("执行成功"), ProtoEnum(Name = "OK")]
    OK,

    /// <summary>
    /// 已过期
    /// </summary>
    [Description("已过期"), ProtoEnum(Name = "Expired")]
    Expired,
    [Description("执行成功")] Done = OK, [Description("已拒绝")] Done_Fail = Rejected,
    // the exercise-order grids' names: waiting (cancellable at the exchange) is Accepted; a partly executed order has a value of its own
    [Description("已报")] Fresh = Accepted, [Description("已报")] 等待执行 = Accepted,
    [Description("部分执行")] HalfClinch = 7, [Description("部分执行")] 部分执行 = HalfClinch,
}

/// <summary>
/// Kinds of term in an expression: operator, instrument or coefficient.
/// </summary>
public enum ExpItemType
{
    /// <summary>
    /// 运算符
    /// </summary>
    Operator,

    /// <summary>
    /// 品种
    /// </summary>
    Security,

    /// <summary>
    /// 系数
    /// </summary>
    Coefficient,
    Number = Coefficient, OperatorType = Operator, SecurityType = Security, CoefficientType = Coefficient,
}

/// <summary>
/// Unset defaults to NotStart (0). Members are implicitly numbered, so their order is part of the
/// wire format.
/// </summary>
[ProtoContract]
public enum FlightState
{
    [ProtoEnum(Name = "NotStart")]
    NotStart,

    [ProtoEnum(Name = "NotLogin")]
    NotLogin,

    [ProtoEnum(Name = "Logined")]
    Logined,
    Login = Logined,
    // the state Flight.Product gives when every trade window is closed
    Unkown = NotStart,
    Start = NotStart, Balance = Logined,
    // Product.Data's FutureOrderHelper: not logged in, logged in with the trade main window open, logged in with it closed
    NoLogin = NotStart, LoginAndTradeMain = Logined, LoginNoTradeMain = 3,
    Logining = 4, // Product.Base's chart group: a login under way; no known value for it (value chosen here)
}

/// <summary>
/// Submitted is 0, so an unset status reads as Submitted.
/// </summary>
[ProtoContract]
public enum ForQuoteStatus
{
    /// <summary>
    /// 报单已经传给交易柜台 
    /// </summary>
    [Description("已经提交")]
    [ProtoEnum(Name = "Submitted")]
    Submitted = 0,

    /// <summary>
    /// 报单已经接受
    /// </summary>
    [Description("已经接受")]
    [ProtoEnum(Name = "Accepted")]
    Accepted,

    /// <summary>
    /// 报单已被拒绝
    /// </summary>
    [Description("已经被拒绝")]
    [ProtoEnum(Name = "Rejected")]
    Rejected,
}

/// <summary>
/// Concurrent (0) is the default strategy.
/// </summary>
public enum ArbitrageTradeStrategy
{
    /// <summary>
    /// 全部同时
    /// </summary>
    [Description("全部同时")]
    Concurrent,

    /// <summary>
    /// 区分主动腿
    /// </summary>
    [Description("区分主动腿")]
    Initiative,
    // the names the DIY-arbitrage windows and state machine spell these two modes with
    [Description("全部同时")] AllOrders = Concurrent, [Description("全部同时")] SimultaneousOrder = Concurrent, [Description("全部同时")] Synchronous = Concurrent, [Description("全部同时")] PriceInvariantArbitrage = Concurrent,
    [Description("区分主动腿")] Sequential = Initiative, [Description("区分主动腿")] GeneralTrigger = Initiative, [Description("区分主动腿")] SIDEWAY_FILL = Initiative,
}

/// <summary>
/// Starts at 1, so default(ActionType) is 0, which is not a named member. Code that checks for a
/// valid action must treat 0 as unset.
/// </summary>
[ProtoContract]
public enum ActionType
{
    /// <summary>
    /// 执行
    /// </summary>
    [Description("执行"), ProtoEnum(Name = "Execute")]
    Execute = 1,

    /// <summary>
    /// 放弃
    /// </summary>
    [Description("放弃"), ProtoEnum(Name = "Abandon")]
    Abandon = 2,

    // names the simulation counter's converter uses
    [Description("执行")] Exec = Execute, [Description("放弃")] Abd = Abandon
}

/// <summary>
/// Each request or callback kind has an explicit value, so members can be reordered without
/// changing their numbers. A new kind needs a value not used elsewhere in the list, currently the
/// next one after 63.
/// </summary>
public enum BusinessType
{
    /// <summary>
    /// 初始化
    /// </summary>
    [Description("初始化")]
    Init = 0,

    /// <summary>
    /// 查询合约
    /// </summary>
    [Description("查询合约")]
    GetContractInfo = 1,

    /// <summary>
    /// 查询期货保证金
    /// </summary>
    [Description("查询期货保证金")]
    GetContractMargin = 2,

    /// <summary>
    /// 查询期权交易费用
    /// </summary>
    [Description("查询期权交易费用")]
    GetOptionTradeCost = 3,

    /// <summary>
    /// 查询手续费
    /// </summary>
    [Description("查询手续费")]
    GetContractCommision = 4,

    /// <summary>
    /// 查询资金
    /// </summary>
    [Description("查询资金")]
    GetAssestInfo = 5,

    /// <summary>
    /// 查询委托
    /// </summary>
    [Description("查询委托")]
    GetOrderInfo = 6,

    /// <summary>
    /// 查询持仓
    /// </summary>
    [Description("查询持仓")]
    GetPosition = 7,

    /// <summary>
    /// 查询持仓明细
    /// </summary>
    [Description("查询持仓明细")]
    GetPositionDetail = 8,

    /// <summary>
    /// 查询成交
    /// </summary>
    [Description("查询成交")]
    GetTradeInfo = 9,

    /// <summary>
    /// 期货公司通知
    /// </summary>
    [Description("期货公司通知")]
    GetNoticeInfo = 10,

    /// <summary>
    /// 银行余额
    /// </summary>
    [Description("银行余额")]
    GetBankBalance = 11,

    /// <summary>
    /// 签约银行
    /// </summary>
    [Description("签约银行")]
    GetContractBanks = 12,

    /// <summary>
    /// 银期转账明细
    /// </summary>
    [Description("银期转账明细")]
    GetTransferSerial = 13,

    /// <summary>
    /// 修改资金密码
    /// </summary>
    [Description("修改资金密码")]
    ModifyFundAccountPassword = 14,

    /// <summary>
    /// 修改交易密码
    /// </summary>
    [Description("修改交易密码")]
    ModifyUserPassword = 15,

    /// <summary>
    /// 银转期
    /// </summary>
    [Description("银转期")]
    ReqBankToBroker = 16,

    /// <summary>
    /// 期转银
    /// </summary>
    [Description("期转银")]
    ReqBrokerToBank = 17,

    /// <summary>
    /// 下单
    /// </summary>
    [Description("下单")]
    SendOrder = 18,

    /// <summary>
    /// 撤单
    /// </summary>
    [Description("撤单")]
    CancelOrder = 19,

    /// <summary>
    /// 查询结算单有无确认
    /// </summary>
    [Description("查询结算单有无确认")]
    GetSettlementInfoConfirm = 20,

    /// <summary>
    /// 查询结算单
    /// </summary>
    [Description("查询结算单")]
    GetSettlementInfo = 21,

    /// <summary>
    /// 确认结算单
    /// </summary>
    [Description("确认结算单")]
    SettlementInfoConfirm = 22,

    /// <summary>
    /// 保证金监控中心
    /// </summary>
    [Description("保证金监控中心")]
    GetCFMMCTradingAccountToken = 23,

    /// <summary>
    /// 查询行权
    /// </summary>
    [Description("查询行权")]
    GetExecOrder = 24,

    /// <summary>
    /// 行权
    /// </summary>
    [Description("行权")]
    SendExecOrder = 25,

    /// <summary>
    /// 撤销行权
    /// </summary>
    [Description("撤销行权")]
    CancelExecOrder = 26,

    /// <summary>
    /// 发起询价请求
    /// </summary>
    [Description("发起询价请求")]
    SendForQuote = 27,

    /// <summary>
    /// 查询询价
    /// </summary>
    [Description("查询询价")]
    GetForQuote = 28,

    /// <summary>
    /// 连接测速
    /// </summary>
    [Description("连接测速")]
    Connect = 29,

    /// <summary>
    /// 查询投资者信息
    /// </summary>
    [Description("查询投资者信息")]
    GetInvestorInfo = 30,

    /// <summary>
    /// 查询柜台交易参数
    /// </summary>
    [Description("查询柜台交易参数")]
    GetCounterTradeConfig = 31,

    /// <summary>
    /// 委托回报
    /// </summary>
    [Description("委托回报")]
    OrderChanged = 32,

    /// <summary>
    /// 成交回报
    /// </summary>
    [Description("成交回报")]
    TradeChanged = 33,

    /// <summary>
    /// 银期转账通知
    /// </summary>
    [Description("银期转账通知")]
    BankBrokerChanged = 34,

    /// <summary>
    /// 交易消息通知
    /// </summary>
    [Description("交易消息通知")]
    Notify = 35,

    /// <summary>
    /// 错误通知
    /// </summary>
    [Description("错误通知")]
    OnError = 36,

    /// <summary>
    /// 断连
    /// </summary>
    [Description("断连")]
    OnDisConnected = 37,

    /// <summary>
    /// 创建连接
    /// </summary>
    [Description("创建连接")]
    OnConnected = 38,

    /// <summary>
    /// 行权委托回报
    /// </summary>
    [Description("行权委托回报")]
    ExecOrderChanged = 39,

    /// <summary>
    /// 条件单初始化
    /// </summary>
    [Description("条件单初始化")]
    InitCondition = 40,

    /// <summary>
    /// 创建条件单
    /// </summary>
    [Description("创建条件单")]
    Create = 41,

    /// <summary>
    /// 创建嵌套条件单
    /// </summary>
    [Description("创建嵌套条件单")]
    CreateNest = 42,

    /// <summary>
    /// 查询条件单
    /// </summary>
    [Description("查询条件单")]
    Query = 43,

    /// <summary>
    /// 取消条件单
    /// </summary>
    [Description("取消条件单")]
    Cancel = 44,

    /// <summary>
    /// 删除条件单
    /// </summary>
    [Description("删除条件单")]
    Delete = 45,

    /// <summary>
    /// 修改条件单
    /// </summary>
    [Description("修改条件单")]
    Modify = 46,

    /// <summary>
    /// 修改嵌套条件单
    /// </summary>
    [Description("修改嵌套条件单")]
    ModifyNest = 47,

    /// <summary>
    /// 暂停条件单
    /// </summary>
    [Description("暂停条件单")]
    Pause = 48,

    /// <summary>
    /// 启动条件单
    /// </summary>
    [Description("启动条件单")]
    Start = 49,

    /// <summary>
    /// 查询嵌套条件单关联委托
    /// </summary>
    [Description("查询嵌套条件单关联委托")]
    QueryNestOrders = 50,

    /// <summary>
    /// 嵌套条件单关联委托改价
    /// </summary>
    [Description("嵌套条件单关联委托改价")]
    NestOrderAlterPrice = 51,

    /// <summary>
    /// 条件单初始化完成
    /// </summary>
    [Description("条件单初始化完成")]
    CondiInited = 52,

    /// <summary>
    /// 条件单更新
    /// </summary>
    [Description("条件单更新")]
    CondiOrderChanged = 53,

    /// <summary>
    /// 止损止盈更新
    /// </summary>
    [Description("止损止盈更新")]
    StopOrderChanged = 54,

    /// <summary>
    /// 触发价更新
    /// </summary>
    [Description("触发价更新")]
    TriggerPriceChanged = 55,

    /// <summary>
    /// 委托关联条件单创建
    /// </summary>
    [Description("委托关联条件单创建")]
    OnOrderRelativeConditionCreated = 56,

    /// <summary>
    /// 创建移仓单
    /// </summary>
    [Description("创建移仓单")]
    CreateRepositionOrder = 57,

    /// <summary>
    /// 查询移仓单
    /// </summary>
    [Description("查询移仓单")]
    QueryRepositionOrder = 58,

    /// <summary>
    /// 取消移仓单
    /// </summary>
    [Description("取消移仓单")]
    CancelRepositionOrder = 59,

    /// <summary>
    /// 移仓单变更
    /// </summary>
    [Description("移仓单变更")]
    RepositionOrderChanged = 60,

    /// <summary>
    /// 获取自定义费率
    /// </summary>
    [Description("获取自定义费率")]
    GetCustomizedRate = 61,

    /// <summary>
    /// 设置自定义费率
    /// </summary>
    [Description("设置自定义费率")]
    SetCustomizedRate = 62,

    /// <summary>
    /// 备兑期权持仓锁定
    /// </summary>
    [Description("备兑锁定")]
    CoverLock = 63,

    // No second names: the APM trace writes a business's name (ToString), and a value with two
    // names gives either; callers spell each business by its one name.
    SmcInfoOperation = 64, TradeLoginInfo = 65,
}


/// <summary>
/// None is 0 and means no chart function is active.
/// </summary>
public enum ChartFunctionName
{
    /// <summary>
    /// Default value 0.
    /// </summary>
    None,

    /// <summary>
    /// Value 1. Members are numbered implicitly, so inserting before DragYAxis changes the later
    /// values.
    /// </summary>
    BussinessLine,

    /// <summary>
    /// 画线截图
    /// </summary>
    Drawline,

    /// <summary>
    /// 区间统计
    /// </summary>
    IntervalStatistics,

    /// <summary>
    /// 测量
    /// </summary>
    Measurement,

    /// <summary>
    /// 拖拽Y轴
    /// </summary>
    DragYAxis,
}
