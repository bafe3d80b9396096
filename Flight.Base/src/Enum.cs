using System.ComponentModel;
using ProtoBuf;

namespace Flight.Base;

/// <summary>
/// No explicit values, so members are numbered 0, 1, 2 in declaration order. Reordering or
/// inserting changes the number of every later member wherever it is stored or compared.
/// </summary>
public enum TradeLayoutControlType
{
    /// <summary>
    /// 持仓面板
    /// </summary>
    PositionBoard,
    /// <summary>
    /// 智能交易面板
    /// </summary>
    SmartTradeBoard,
    /// <summary>
    /// 行情面板
    /// </summary>
    QuoteBoard,
    // the areas a layout lists by name (Flight.Sdk's UserManager.ChangeLayoutType); a layout is stored as
    // names, so each value has one name only
    ChartArea = 3, QuoteArea = 4, TradeArea = 5,
}

/// <summary>
/// 行情数据类型（预留接口）
/// </summary>
public enum RangeType
{
    /// <summary>
    /// 主力合约
    /// </summary>
    MainContract = 0,
    /// <summary>
    /// 行业板块
    /// </summary>
    IndustryCategory = 1,
    /// <summary>
    /// 本土期货市场
    /// </summary>
    HomeFuturesMarket = 2,
}


/// <summary>
/// 超价类型
/// </summary>
[ProtoContract]
public enum SlidePriceType
{
    /// <summary>
    /// 非超价类型类型
    /// </summary>
    [ProtoEnum(Name = "None")]
    [Description("非超价类型")] None = -1,
    /// <summary>
    /// 直接值浮动(固定点位)
    /// </summary>
    [ProtoEnum(Name = "Direct")]
    [Description("直接值浮动")] Direct = 0,
    /// <summary>
    /// 滑点浮动
    /// </summary>
    [ProtoEnum(Name = "Slippage")]
    [Description("滑点浮动")] Slippage = 1,
    [Description("滑点浮动")] TickPrice = Slippage, Percent = 2, [Description("非超价类型")] INVALID = None, // Flight.Sdk's condition orders
    [Description("滑点浮动")] Order = Slippage, [Description("滑点浮动")] OptimalPlusTick = Slippage, // Flight.Product's and Flight.BusinessModule's stops: the over-price points of the trade settings
    [Description("滑点浮动")] Ticks = Slippage,
    [Description("非超价类型")] NoSlide = None, [Description("直接值浮动")] LimitPrice = Direct, [Description("滑点浮动")] CommitPrice = Slippage, // the condition server's slide codes (Flight's CondiConvert)
    [Description("滑点浮动")] OverPrivce = Slippage, [Description("非超价类型")] 无滑价 = None, // Flight.Product's condition window and stop grid
}

/// <summary>
/// 止损单类型
/// </summary>
[ProtoContract]
public enum StopOrderType
{
    /// <summary>
    /// 不设置
    /// </summary>
    [ProtoEnum(Name = "None")]
    [Description("不设置")] None = 0,
    /// <summary>
    /// 限价止损止盈
    /// </summary>
    [ProtoEnum(Name = "LimitStopOrder")]
    [Description("限价止损止盈")] LimitStopOrder = 1,
    [Description("限价止损止盈")] StopLossAndStopWin = LimitStopOrder,
    /// <summary>
    /// 限价止损
    /// </summary>
    [ProtoEnum(Name = "LimitStopLoss")]
    [Description("限价止损")] LimitStopLoss = 2,
    /// <summary>
    /// 限价止盈
    /// </summary>
    [ProtoEnum(Name = "LimitStopProfit")]
    [Description("限价止盈")] LimitStopProfit = 3,
    /// <summary>
    /// 指定价格止损止盈
    /// </summary>
    [ProtoEnum(Name = "PriceStopOrder")]
    [Description("指定价格止损止盈")] PriceStopOrder = 4,
    /// <summary>
    /// 指定价格止损
    /// </summary>
    [ProtoEnum(Name = "PriceStopLoss")]
    [Description("指定价格止损")] PriceStopLoss = 5,
    /// <summary>
    /// 指定价格止盈
    /// </summary>
    [ProtoEnum(Name = "PriceStopProfit")]
    [Description("指定价格止盈")] PriceStopProfit = 6,
    /// <summary>
    /// 动态追踪
    /// </summary>
    [ProtoEnum(Name = "DynamicTrack")]
    [Description("动态追踪")] DynamicTrack = 7,
    // Flight.BusinessModule's stop-loss-open names
    [Description("限价止损止盈")] LossAndProfit = LimitStopOrder, [Description("限价止损")] Loss = LimitStopLoss, [Description("限价止盈")] Profit = LimitStopProfit,
    [Description("指定价格止损止盈")] LossProfitTrigger = PriceStopOrder, [Description("指定价格止损")] StopLossTrigger = PriceStopLoss, [Description("指定价格止盈")] ProfitStopTrigger = PriceStopProfit, [Description("动态追踪")] Tracking = DynamicTrack, [Description("不设置")] NoChange = None,
    // Flight.Product's stop-loss, condition and auto-stop names
    [Description("限价止损止盈")] StopPoint = LimitStopOrder, [Description("限价止损止盈")] LimitPointStopProfitAndLoss = LimitStopOrder, [Description("限价止损止盈")] Both = LimitStopOrder, [Description("限价止损止盈")] MoveStopProfit = LimitStopOrder,
    [Description("限价止损")] StopPointLossOnly = LimitStopLoss, [Description("限价止盈")] StopPointProfitOnly = LimitStopProfit, [Description("指定价格止损止盈")] ProfitStop = PriceStopOrder, [Description("指定价格止损止盈")] LimitPriceStopProfitAndLoss = PriceStopOrder,
    [Description("指定价格止损")] LossOnly = PriceStopLoss, [Description("指定价格止盈")] ProfitOnly = PriceStopProfit, [Description("动态追踪")] DynamicStop = DynamicTrack, [Description("动态追踪")] DynamicTracing = DynamicTrack,
    [Description("动态追踪")] MoveStop = DynamicTrack, [Description("动态追踪")] V3Track = DynamicTrack, [Description("不设置")] Unknown = None,
    [Description("一键止盈止损")] OneKey = 8, // Flight.Product's price input's one-key take-profit/stop-loss style; no known value (value chosen here)
}

/// <summary>
/// 触发价类型
/// </summary>
[ProtoContract]
public enum TriggerPriceType
{
    /// <summary>
    /// 任意价格
    /// </summary>
    [ProtoEnum(Name = "AnyPrice")] AnyPrice = 0,
    /// <summary>
    /// 限价
    /// </summary>
    [ProtoEnum(Name = "LimitPrice")] LimitPrice = 1,
    /// <summary>
    /// 动态追踪
    /// </summary>
    [ProtoEnum(Name = "DynamicTrack")] DynamicTrack = 2,
    PriceDifference = LimitPrice, Dynamic = DynamicTrack, // Flight.BusinessModule's stop-loss-open names
    Price = LimitPrice,
    PriceSelf_Define = 3, // the latest-price trigger of the condition server's stops (Flight's CondiConvert)
    PriceDiff = LimitPrice, PriceMovingRatio = DynamicTrack, // Flight.Product's condition window: stops by ticks, stops by dynamic tracking
}

/// <summary>
/// 下单类型
/// </summary>
public enum SetCondOrderType
{
    /// <summary>
    /// 创建
    /// </summary>
    [Description("创建")] Create = 0,
    /// <summary>
    /// 修改
    /// </summary>
    [Description("修改")] Modify = 1,
    /// <summary>
    /// 激活
    /// </summary>
    [Description("激活")] ReActive = 2,
    [Description("创建")] Add = Create, [Description("激活")] Active = ReActive, // Flight.Product's condition window
}


/// <summary>
/// 交易状态
/// </summary>
[ProtoContract]
public enum TradeStatus
{
    /// <summary>
    /// 0 is the default of any enum field, so a status that was never set or received reads as
    /// None.
    /// </summary>
    [ProtoEnum(Name = "None")]
    [Description("")]
    None = 0,
    /// <summary>
    /// 开盘前
    /// </summary>
    [ProtoEnum(Name = "BeforeTrading")]
    [Description("盘前")]
    BeforeTrading = 1,
    /// <summary>
    /// 非交易
    /// </summary>
    [ProtoEnum(Name = "NoTrading")]
    [Description("休市")]
    NoTrading = 2,
    /// <summary>
    /// 连续交易
    /// </summary>
    [ProtoEnum(Name = "Continous")]
    [Description("盘中")]
    Continous = 3,
    /// <summary>
    /// 集合竞价报单
    /// </summary>
    [ProtoEnum(Name = "AuctionOrdering")]
    [Description("集合竞价报单")]
    AuctionOrdering = 4,
    /// <summary>
    /// 集合竞价价格平衡
    /// </summary>
    [ProtoEnum(Name = "AuctionBalance")]
    [Description("集合竞价")]
    AuctionBalance = 5,
    /// <summary>
    /// 集合竞价撮合
    /// </summary>
    [ProtoEnum(Name = "AuctionMatch")]
    [Description("集合竞价撮合")]
    AuctionMatch = 6,
    /// <summary>
    /// 收盘
    /// </summary>
    [ProtoEnum(Name = "Closed")]
    [Description("闭市")]
    Closed = 7,
    [Description("休市")] NotTrading = NoTrading,
}

/// <summary>
/// 交易错误类型
/// </summary>
[ProtoContract]
public enum TradeErrorType
{
    /// <summary>
    /// DisConnectExit and Exit share the value 2. A received or stored 2 compares equal to both,
    /// and turning it back into a name yields only one of them, so handling code cannot tell the
    /// two apart by value.
    /// </summary>
    [ProtoEnum(Name = "None")]
    None = 0,
    /// <summary>
    /// 实盘主程序第一次断线（警告）
    /// </summary>
    [ProtoEnum(Name = "DisConnectWarn")]
    DisConnectWarn = 1,
    /// <summary>
    /// 断线(无法自动恢复交易)
    /// </summary>
    [ProtoEnum(Name = "DisConnectExit")]
    DisConnectExit = 2,
    /// <summary>
    /// 遇到错误（退出程序）
    /// </summary>
    [ProtoEnum(Name = "Exit")]
    Exit = 2,
    /// <summary>
    /// 询价错误
    /// </summary>
    [ProtoEnum(Name = "ForQuote")]
    ForQuote = 3,

    /// <summary>
    /// The name TradeCaller checks for a connection that will not come back.
    /// </summary>
    AccountNotLogin = DisConnectExit,
    QueryStatusError = ForQuote, DisconnectError = DisConnectExit, UserKickoff = 4,
    ExitLogin = DisConnectExit, ClientUpdate = DisConnectWarn, // the Femas adapter's names (the CTP adapter raises the same messages as DisConnectExit and DisConnectWarn)
}



/// <summary>
/// 交易信息
/// </summary>
[ProtoContract]
public enum TradeMsgType
{
    /// <summary>
    /// 交易信息
    /// </summary>
    [ProtoEnum(Name = "TransactionInfo")]
    TransactionInfo = 1,
    /// <summary>
    /// 交易状态
    /// </summary>
    [ProtoEnum(Name = "TradeStatus")]
    TradeStatus = 2,
    QryInstrumentStatus = TradeStatus, OnTransaction = TransactionInfo,
    TradeStatusQuery = TradeStatus,
}
/// <summary>
/// Explicit values 0–2 keep the meaning of a stored or transmitted button type stable if members
/// are reordered.
/// </summary>
public enum TradeButtonType
{
    Buy = 0,
    Sell = 1,
    Close = 2,
    // names the stock board and side toolbar spell (their close buttons sell or buy); a stock board's cancel button is its own kind
    Openning = Buy, Open = Buy, CLOSE_LONG = Sell, CloseShort = Sell, Cancel = 3,
    Long = Buy, Short = Sell,
    // Flight.Product's order boxes and mouse-order board: open long (KD), open short (KK), close (PJ, the order box's close and the close button without a stop mark)
    KD = Buy, OpenBuy = Buy, KK = Sell, OpenSell = Sell, PJ = Close, CloseTrade = Close, Clear = Close, Flat = Close,
}


/// <summary>
/// Selects which mouse gesture drives an action. The Description text is the label shown to the
/// user for each choice.
/// </summary>
public enum WheelOperation
{
    [Description("鼠标滚轮")]
    Wheel = 0,
    [Description("Ctrl+鼠标滚轮")]
    CtrlWheel = 1,
}

#region 智能交易

/// <summary>
/// Records why a smart-trading strategy ended. The type carries no ProtoContract, so only its
/// numeric value is available when it is passed along with serialized data. Keep the numbers fixed.
/// </summary>
public enum StopStrategyMode
{
    [Description("手动结束")]
    Manual = 0,
    [Description("达到循环次数")]
    ReachTimes = 1,
    [Description("触发止损")]
    StopLoss = 2,
    [Description("触发止盈")]
    StopProfit = 3,
    [Description("超过价格区间")]
    OverPrice = 4,
    [Description("闭市结束")]
    MarketClose = 5,
    [Description("软件强制关闭")]
    ForceClose = 6,
    [Description("异常交易")]
    TradeError = 7,
    [Description("断线")]
    DisConnected = 8,
    // the names Flight.BusinessModule's grid strategy reads
    [Description("达到循环次数")] ReachRunTimes = ReachTimes, [Description("触发止损")] LossMoney = StopLoss,
    [Description("触发止盈")] StopAllProfit = StopProfit, [Description("触发止盈")] ProfitMoney = StopProfit,
    [Description("超过价格区间")] ProfitPrice = OverPrice, [Description("闭市结束")] Completed = MarketClose,
    [Description("异常交易")] MeiTraderHand = TradeError, [Description("异常交易")] Other = TradeError,
    // the names Flight.Product's grid strategy page spells
    [Description("手动结束")] ManualStop = Manual, [Description("手动结束")] Normal = Manual, [Description("闭市结束")] ActivateStop = MarketClose, [Description("超过价格区间")] PriceStop = OverPrice,
    [Description("断线")] ExceptionStop = DisConnected, [Description("异常交易")] RuntimeError = TradeError,
}

/// <summary>
/// The numbers do not follow the lifecycle. Stopping (4) is the transitional state before Stoped
/// (3), so decide by exact state, not by comparing values with &lt; or &gt;. The numeric values
/// travel in serialized messages, so keep them fixed.
/// </summary>
[ProtoContract]
public enum StrategyState
{
    [Description("未启动")]
    [ProtoEnum(Name = "NoStart")]
    NoStart = 0,
    [Description("运行中")]
    [ProtoEnum(Name = "Running")]
    Running = 1,

    [Description("暂停")]
    [ProtoEnum(Name = "Paused")]
    Paused = 2,

    [Description("终止")]
    [ProtoEnum(Name = "Stoped")]
    Stoped = 3,

    [Description("结束中")]
    [ProtoEnum(Name = "Stopping")]
    Stopping = 4,
    // the names Product.Data's strategy manager reads
    [Description("运行中")] RUNNING = Running, [Description("暂停")] Pause = Paused,
    // the names Flight.BusinessModule's grid strategy reads
    [Description("终止")] Stopped = Stoped, [Description("终止")] Closed = Stoped,
    [Description("结束中")] Closing = Stopping, [Description("结束中")] WaitingForClosed = Stopping,
    // the names Flight.Product's grid strategy page reads (no strategy yet, and stopped)
    [Description("未启动")] None = NoStart, [Description("终止")] Stop = Stoped,
}




/// <summary>
/// 止损止盈类型
/// </summary>
public enum StrategyStopType
{
    /// <summary>
    /// 累计盈亏点数
    /// </summary>
    [Description("累计盈亏点数")]
    TotalUnit = 1,

    /// <summary>
    /// 累计盈亏金额
    /// </summary>
    [Description("累计盈亏金额")]
    TotalAmount = 2,

    /// <summary>
    /// 固定损盈价格
    /// </summary>
    [Description("固定损盈价格")]
    LimitPrice = 3,
    // the names Flight.BusinessModule's grid strategy reads
    [Description("累计盈亏点数")] Unit = TotalUnit, [Description("累计盈亏点数")] Point = TotalUnit,
    [Description("累计盈亏金额")] Amount = TotalAmount, [Description("累计盈亏金额")] Money = TotalAmount,
    [Description("固定损盈价格")] Price = LimitPrice, [Description("固定损盈价格")] MarginChange = LimitPrice,
}


#endregion


/// <summary>
/// Values here are explicit and not contiguous, so the number sent between windows and processes is
/// the value, not the position. The option entries at the end have no explicit value and continue
/// from ShowStrategyManagement = 611: ShowOrHideStockOptionWindow is 612, ShowStockOptionWindow
/// 613, and so on up to ChangeStockOptionFlightState = 617. Inserting or reordering anything above
/// them shifts those numbers. Any new explicit value must also avoid 612–617.
/// </summary>
[ProtoContract]
public enum MsgType
{
    /// <summary>
    /// 无类型
    /// </summary>
    [ProtoMember(1)]
    None = 0,

    /// <summary>
    /// 显示窗口
    /// </summary>
    [ProtoMember(2)]
    ShowWindow = 10,

    /// <summary>
    /// 关闭窗口
    /// </summary>
    [ProtoMember(3)]
    CloseWindow = 11,

    /// <summary>
    /// 显示窗口或隐藏(切换)
    /// </summary>
    [ProtoMember(4)]
    ShowOrHideWindow = 12,

    /// <summary>
    /// 改变开仓类型
    /// </summary>
    [ProtoMember(5)]
    ChangeStartType = 13,
    // the start type the host sends, as Flight.Sdk's session managers name it
    LoginType = ChangeStartType,

    /// <summary>
    /// 链路代码
    /// </summary>
    [ProtoMember(6)]
    LinkCode = 15,

    /// <summary>
    /// 显示退出对话框
    /// </summary>
    [ProtoMember(10)]
    ShowExitWindow = 24,

    /// <summary>
    /// 快捷键
    /// </summary>
    [ProtoMember(11)]
    ShortCut = 25,

    /// <summary>
    /// 公司名称
    /// </summary>
    [ProtoMember(12)]
    CompanyName = 26,

    /// <summary>
    /// 显示交易窗口
    /// </summary>
    [ProtoMember(13)]
    ShowTradeToolBar = 117,

    /// <summary>
    /// 显示快捷键窗口
    /// </summary>
    [ProtoMember(14)]
    ShowTradeKeyboardOrder = 118,

    /// <summary>
    /// 持仓信息请求
    /// </summary>
    [ProtoMember(15)]
    PositionRequest = 200,

    /// <summary>
    /// 持仓信息传输
    /// </summary>
    [ProtoMember(16)]
    PositionSend = 201,

    /// <summary>
    /// 报单信息请求
    /// </summary>
    [ProtoMember(17)]
    OpenOrderRequest = 210,

    /// <summary>
    /// 报单信息传输
    /// </summary>
    [ProtoMember(18)]
    OpenOederSend = 211,

    /// <summary>
    /// 条件单传输
    /// </summary>
    [ProtoMember(19)]
    ConditionRequest = 220,

    /// <summary>
    /// 条件单传输
    /// </summary>
    [ProtoMember(20)]
    ConditionLineSend = 221,

    /// <summary>
    /// 在字典中设置条件单
    /// </summary>
    [ProtoMember(21)]
    ConditionLineSet = 222,

    /// <summary>
    /// 条件单打开
    /// </summary>
    [ProtoMember(22)]
    ConditionWindow = 223,

    /// <summary>
    /// 擦除条件单
    /// </summary>
    [ProtoMember(23)]
    ConditionLineEraser = 225,

    /// <summary>
    /// 设置条件单状态为撤销
    /// </summary>
    [ProtoMember(24)]
    ConditionLineStatusCancel = 226,

    /// <summary>
    /// 一键下单合约
    /// </summary>
    [ProtoMember(25)]
    ConditionLineCode = 227,

    /// <summary>
    /// 条件单止盈止损信号
    /// </summary>
    [ProtoMember(26)]
    StopOrderRequest = 252,

    /// <summary>
    /// 止盈止损揭示
    /// </summary>
    [ProtoMember(27)]
    StopLineSend = 253,



    /// <summary>
    /// 嵌入显示
    /// </summary>
    [ProtoMember(28)]
    EmbedShow = 300,


    /// <summary>
    /// 显示填单框
    /// </summary>
    [ProtoMember(29)]
    ShowPriceBox = 400,

    /// <summary>
    /// 显示双开窗口
    /// </summary>
    [ProtoMember(30)]
    ShowTwoOpenBox = 500,

    /// <summary>
    /// 显示查询询价窗口
    /// </summary>
    [ProtoMember(31)]
    ShowQryForQuote = 501,

    /// <summary>
    /// 发送请求询价单
    /// </summary>
    [ProtoMember(32)]
    SendForQuote = 502,

    /// <summary>
    /// 交易系统连接
    /// </summary>
    [ProtoMember(33)]
    TradeConnected = 510,

    /// <summary>
    /// 交易系统断开连接
    /// </summary>
    [ProtoMember(34)]
    TradeDisConnected = 511,

    /// <summary>
    /// 小窗口位置信息
    /// </summary>
    [ProtoMember(35)]
    SmallWindowPosition = 600,

    /// <summary>
    /// 开启交易主程序
    /// </summary>
    [ProtoMember(36)]
    StartTradeMain = 601,

    /// <summary>
    /// 终止连接时需要执行的步骤
    /// </summary>
    [ProtoMember(37)]
    ClosingPrivotecWindow = 602,

    /// <summary>
    /// 切换账户
    /// </summary>
    [ProtoMember(38)]
    ChangeAccout = 603,

    /// <summary>
    /// 交易功能锁定
    /// </summary>
    [ProtoMember(39)]
    TradeLock = 604,

    /// <summary>
    /// 显示键盘下单2.0
    /// </summary>
    [ProtoMember(40)]
    ShowKeyBoardOrder = 605,

    /// <summary>
    /// 显示鼠标下单2.0
    /// </summary>
    [ProtoMember(41)]
    ShowMouseOrder = 606,

    /// <summary>
    /// 趋势方向指示消息
    /// </summary>
    [ProtoMember(42)]
    TrendBSMark = 607,

    /// <summary>
    /// K线方向指示消息
    /// </summary>
    [ProtoMember(43)]
    CandleBSMark = 608,

    /// <summary>
    /// 展开持仓管理
    /// </summary>
    [ProtoMember(44)]
    RePosition = 609,

    /// <summary>
    /// 展开自定义套利
    /// </summary>
    [ProtoMember(45)]
    ShowDiyArbitrageTrade = 610,

    /// <summary>
    /// 展开策略管理
    /// </summary>
    [ProtoMember(46)]
    ShowStrategyManagement = 611,

    // ------------------------期权-------------------------------
    /// <summary>
    /// 显示或隐藏期权交易窗口
    /// </summary>
    ShowOrHideStockOptionWindow,

    /// <summary>
    /// 显示期权交易窗口
    /// </summary>
    ShowStockOptionWindow,

    /// <summary>
    /// 开启期权交易程序
    /// </summary>
    StartStockOptionTradeMain,

    /// <summary>
    /// 关闭期权交易程序
    /// </summary>
    CloseStockOptionWindow,

    /// <summary>
    /// 显示期权交易关闭窗口
    /// </summary>
    StockOptionShowExitWindow,

    /// <summary>
    /// 改变期权的开启类型
    /// </summary>
    ChangeStockOptionFlightState,

    /// <summary>
    /// 当前柜台编号
    /// </summary>
    CounterID,
    // names Flight.Product's message handler registers
    SetOrder = OpenOederSend, QueryPosition = PositionSend, LanInfo = SmallWindowPosition,
    WindowsVisible = ShowOrHideWindow, TradeLockStatusChange = TradeLock, StockOptionWindowsVisible = ShowOrHideStockOptionWindow, StockOptionCloseWindow = CloseStockOptionWindow,

    /// <summary>A broker's notices to the account holder (JSON), shown by the host after login.</summary>
    BrokerAccountArchNotice = 700,
    // names Product.Base's message hub handles: the trading module's pushes and notices
    MsgTypeSetPosition = PositionSend, MsgTypeOpenOrders = OpenOederSend, CHANGE_ACCOUNT = ChangeAccout, MsgConnectNetwork = TradeConnected, MsgDisConnectNetwork = TradeDisConnected,
    MsgTypeConditionOrder = ConditionLineSend, MsgTypeConditionSetted = ConditionLineSet, MsgTypeConditionEraser = ConditionLineEraser, MsgTypeFutureWarning = ConditionLineStatusCancel, MsgTypeStopLoss = StopLineSend, MsgShortCutTradeEntry = ShortCut,
    MsgTypeFlightLogout = 701, MsgStockOptionFlightLogout = 702, MsgTradeAccountConnectStatus = 703, MsgTypeCompanyReply = 704,

    // ------------------------NormeVik 宿主 (CopyDataAPI sends only values of 5000 and above)----
    // what Product.Data's FutureOrderHelper sends the trading module: the contract it asks about (positions,
    // open orders, stops, condition orders, the linked contract) and the trade lock; and its own
    // notices (a login notice with a LoginNotifyType, the limit-price order view closed)
    FutrueQueryPosition = PositionRequest, FutureQueryOpenOrder = OpenOrderRequest, FutureQueryStopOrder = StopOrderRequest,
    FuturesCategoryTransferObtainConditionOrder = ConditionRequest, FutureProcessStrMessage = LinkCode, FutureOtherSysData = LinkCode, FuturesMainTrendIsOpen = TradeLock,
    LoginNotifyMsg = 720, StockOptionLoginNotifyMsg = 721, WarnLoginNotifyMsg = 722, StockOptionWarnLoginNotifyMsg = 723, ClosePriceOrder = 724,
    NormeVikLoginResponse = 5000,
    NormeVikConnectionState = 5001,
    NormeVikAppExit = 5002,
    NormeVikShowOrHideWindow = 5003,
    NormeVikUserList = 5004,
    NormeVikSencondUserList = 5005,

    WindowControl = EmbedShow, CONDITIONORDER = ConditionLineSend, OpenTradeMainWindow = ShowWindow,
    PrivotecCmd = ShowExitWindow, PrivotecQuery = 650,
    Ok = 5006, // Product.Base's chart group opening the option order window; no known value for it (value chosen here)
    SEND_IB_CODE = 651, SET_PLUGIN = 652,
    OrderLine = 653, // the price line of the order being written, drawn on the host chart ("market|code|price"; empty: none)
    // a guest's request that the host show the platform's user login (the smart-trade panel and the trade-group check send it)
    UserLogin = 730, OpenLoginWindow = UserLogin,
    // names Flight.Product's trading module handles and sends: the host's window, query, condition-line, order-box and hot-key messages,
    // the module's own notices back (connection, exit, linked code, the keyboard-order bar, a guest's login request)
    FTIReq = ShowWindow, ActionCenter = CloseWindow, TradeMgrReq = ShowOrHideWindow, ChangeCode = LinkCode, ApiReportCloseMessage = ShowExitWindow,
    HotKeyReq = ShortCut, NotifyHotKey = ShortCut, TradeCallerHotKey = ShortCut, TMsg_Hotkey_LogoStateChange = ShortCut,
    OpenTradeKeyboardOrderBar = ShowTradeKeyboardOrder, HedgeFlag_SendKeyBoardWindowDisPlayEvnet = ShowTradeKeyboardOrder,
    PositionReq = PositionRequest, OpenInfoReq = OpenOrderRequest, OrderReq = ConditionRequest, StopReq = StopOrderRequest,
    TrendCondition = PositionRequest, OptionFeatureCondition = OpenOrderRequest,
    MD_REQ_SET_CONDITION = ConditionLineSet, ConditionLineOpenSwitch = ConditionLineSet, ConditionWindowChange = ConditionWindow, MD_CONDITION_SET_ERASER = ConditionLineEraser,
    MD_CONDITION_SET_CANCEL = ConditionLineStatusCancel, ConditionLineStatusChange = ConditionLineStatusCancel, ConditionLineCodeChange = ConditionLineCode,
    OrderBoxReq = ShowPriceBox, TwoOpenBoxReq = ShowTwoOpenBox, QryForQuote = ShowQryForQuote,
    Trade_Back_Connect = TradeConnected, Trade_Back_Disconnect = TradeDisConnected, TradeDisconnected = TradeDisConnected, PositionToSmallWindow = SmallWindowPosition,
    KeyboardOrder = ShowKeyBoardOrder, MouseOrder = ShowMouseOrder, FTDBSMarkerOpen = TrendBSMark, CreateRepositionReq = RePosition, PlanForOrder = ShowDiyArbitrageTrade,
    ShowHideWindow = ShowOrHideStockOptionWindow, ShowCloseWindow = ShowStockOptionWindow, CloseMask4TradeFromKingTraderWin = CloseStockOptionWindow,
    RepairReq = PrivotecQuery, ReqSwitchAccountWin = UserLogin,
    // no known values for these (values chosen here): the host's request for the account analysis, the start-with-login notice,
    // and the notices that empty the futures and the stock-option main windows
    StartAccountAnalyze = 740, WithLogin = 741, TradeModuleMsgId = 742, StockOptionModuleMsgId = 743,
}

/// <summary>
/// 开仓类型
/// </summary>
[ProtoContract]
public enum StartType
{
    /// <summary>
    /// 未指定启动方式
    /// </summary>
    None = 0,

    /// <summary>
    /// 交易按钮启动
    /// </summary>
    [ProtoEnum(Name = "TradeMainWindow")]
    TradeMainWindow = 1,

    /// <summary>
    /// 发起银期转账请求
    /// </summary>
    [ProtoEnum(Name = "CFMMC")]
    CFMMC = 2,

    /// <summary>
    /// 发起点价单
    /// </summary>
    [ProtoEnum(Name = "HitPriceOrder")]
    HitPriceOrder = 3,

    /// <summary>
    /// 结算单查询修改密码
    /// </summary>
    [ProtoEnum(Name = "SettleQryAndMfyPwd")]
    SettleQryAndMfyPwd = 4,

    /// <summary>
    /// 发起银期转账请求
    /// </summary>
    [ProtoEnum(Name = "TranferAccount")]
    TranferAccount = 5,

    /// <summary>
    /// 显示交易控件
    /// </summary>
    [ProtoEnum(Name = "TradeToolBar")]
    TradeToolBar = 6,

    /// <summary>
    /// 显示双开窗口
    /// </summary>
    [ProtoEnum(Name = "TwoOpenOrder")]
    TwoOpenOrder = 7,

    /// <summary>
    /// 切换账户
    /// </summary>
    [ProtoEnum(Name = "ChangeAccount")]
    ChangeAccount = 8,

    /// <summary>
    /// 模拟交易
    /// </summary>
    [ProtoEnum(Name = "SimulatedTrade")]
    SimulatedTrade = 9,
    /// <summary>
    /// 请求询价单状态查询
    /// </summary>
    [ProtoEnum(Name = "QryForQuote")]
    QryForQuote = 10,
    /// <summary>
    /// 请求询价
    /// </summary>
    [ProtoEnum(Name = "ReqForQuote")]
    ReqForQuote = 11,

    /// <summary>
    /// 条件单窗口
    /// </summary>
    [ProtoEnum(Name = "ConditionLine")]
    ConditionLine = 13,

    /// <summary>
    /// 创建自定义交易面板
    /// </summary>
    [ProtoEnum(Name = "TradeCustomControl")]
    TradeCustomControl = 14,

    /// <summary>
    /// 多账户控制软件
    /// </summary>
    [ProtoEnum(Name = "MultiAccountControl")]
    MultiAccountControl = 15,

    /// <summary>
    /// 打开键盘下单2.0
    /// </summary>
    [ProtoEnum(Name = "KeyBoardOrder")]
    KeyBoardOrder = 16,

    /// <summary>
    /// 打开鼠标下单2.0
    /// </summary>
    [ProtoEnum(Name = "MouseOrder")]
    MouseOrder = 17,
    /// <summary>
    /// 账户分析
    /// </summary>
    [ProtoEnum(Name = "AccountAnalyze")]
    AccountAnalyze = 18,

    /// <summary>
    /// 趋势方向指示
    /// </summary>
    [ProtoEnum(Name = "TrendBSMark")]
    TrendBSMark = 19,

    /// <summary>
    /// K线方向指示
    /// </summary>
    [ProtoEnum(Name = "CandleBSMark")]
    CandleBSMark = 20,

    /// <summary>
    /// 插入页面调用网址
    /// </summary>
    [ProtoEnum(Name = "WebInvoke")]
    WebInvoke = 21,
    /// <summary>
    /// 主客账户切换
    /// </summary>
    [ProtoEnum(Name = "MainAccountChange")]
    MainAccountChange = 22,

    /// <summary>
    /// 自定义套利工具
    /// </summary>
    [ProtoEnum(Name = "DiyArbitrageTrade")]
    DiyArbitrageTrade = 23,

    /// <summary>
    /// 策略管理
    /// </summary>
    [ProtoEnum(Name = "StrategyManagement")]
    StrategyManagement = 24,

    /// <summary>
    /// 1元持仓移仓面板
    /// </summary>
    [ProtoEnum(Name = "RePosition")]
    RePosition = 25,

    // ----------期权--------------

    /// <summary>
    /// 发起期权银期转账请求
    /// </summary>
    [ProtoEnum(Name = "StockOptionCFMMC")]
    StockOptionCFMMC = 26,


    /// <summary>
    /// 发起期权银期转账请求
    /// </summary>
    [ProtoEnum(Name = "StockOptionTranferAccount")]
    StockOptionTranferAccount = 27,

    /// <summary>
    /// 期权结算单查询修改密码
    /// </summary>
    [ProtoEnum(Name = "StockOptionSettleQryAndMfyPwd")]
    StockOptionSettleQryAndMfyPwd = 28,

    /// <summary>
    /// 期权显示交易控件
    /// </summary>
    [ProtoEnum(Name = "StockOptionTradeMainWindow")]
    StockOptionTradeMainWindow = 29,

    // names callers use: the plain start, the trader station, the stock-option main window
    NormalMode = 0,
    TraderStation = 30,
    StockOption = StockOptionTradeMainWindow,
    // Product.Data's FutureOrderHelper: the trade main window, the multi-account start, the stock-option main window
    TradeMain = TradeMainWindow, TradeMultiAccout = MultiAccountControl, StockOptionWindow = StockOptionTradeMainWindow,
    // Flight.Product's start routes: the stock-option and multi-account starts, and a start on a contract series
    Trade_StockOption = StockOptionTradeMainWindow, Trade_MultiAccount = MultiAccountControl, Trade_Contract_Series = 31, AccountSwitch = ChangeAccount,
    StockOptionStart = StockOptionTradeMainWindow,
    ProgramStart = NormalMode, AccountLogin = 32, AccountSwitchFromSwitcher = 33,
    // Product.Base's quick entries from the quote side
    WithPositionOrder = TradeMainWindow, StockOptionTradeNot = StockOptionTradeMainWindow, FutureAccountPasswordChg = SettleQryAndMfyPwd, FutureAccountQuery = SettleQryAndMfyPwd,
    FutureMarginMonitoring = CFMMC, FutureTransfer = TranferAccount, StockOptionAccountQuery = StockOptionSettleQryAndMfyPwd, StockOptionMarginMonitoring = StockOptionCFMMC,
    StockOptionTransfer = StockOptionTranferAccount, QuoteTradeConditionOrder = ConditionLine,
    StartViewWindow = 34,
    optionFloatMain = 35, // Product.Base's chart group: the option order window; no known value for it (value chosen here)
    // the strategy panel's login button opens the futures main window, through its login
    LoginDialog = TradeMainWindow,
    // Flight.Product's main windows: the plain start, the start routes that open a window over the order box (at a price, the password, transfer and CFMMC pages, the two-side order),
    // and a login again from the account menu, a start that asks the host's login first; no known values for these two (values chosen here)
    Default = None, OrderBoxWithPriceType = HitPriceOrder, OpenPriceBoxWithPriceType = HitPriceOrder, PasswordChnageWithOrderBox = SettleQryAndMfyPwd, TranferWithOrderBox = TranferAccount,
    CFMMCWithOrderBox = CFMMC, TradeWithTwoOpen = TwoOpenOrder, ChangePassword = StockOptionSettleQryAndMfyPwd, TransferAccount = StockOptionTranferAccount, MfyCFMMCPassword = StockOptionCFMMC,
    CreateRepositionWithOrderBox = RePosition, KeyboardOrder = KeyBoardOrder, Trade = TradeMainWindow, ConditionLineSet = ConditionLine, StartAccountAnalyze = AccountAnalyze, ShowAccountAnalyze = AccountAnalyze, PlanForOrder = DiyArbitrageTrade,
    Renew = 36, Again = Renew, WithLogin = 37,
    // Flight.Product's boards: the custom board's login button (like the strategy panel's), the BS-mark guide's start before it asks for the marks
    InitUserinfo = LoginDialog, SAConsumerRishBtn = TrendBSMark,
}

/// <summary>
/// 1元持仓管理状态
/// </summary>
[ProtoContract]
public enum RepositionStatus
{
    /// <summary>
    /// 初始化
    /// </summary>
    [Description("初始化")]
    [ProtoEnum(Name = "Init")]
    Init = 0,
    /// <summary>
    /// 计算中
    /// </summary>
    [Description("计算中")]
    [ProtoEnum(Name = "Calculating")]
    Calculating = 1,
    /// <summary>
    /// 信号触发,等待开始
    /// </summary>
    [Description("信号触发,等待开始")]
    [ProtoEnum(Name = "Triggered")]
    Triggered = 2,
    /// <summary>
    /// 已暂停
    /// </summary>
    [Description("暂停中")]
    [ProtoEnum(Name = "Paused")]
    Paused = 3,
    /// <summary>
    /// 执行中
    /// </summary>
    [Description("执行中")]
    [ProtoEnum(Name = "Execution")]
    Execution = 4,
    /// <summary>
    /// 终止
    /// </summary>
    [Description("已取消")]
    [ProtoEnum(Name = "Cancel")]
    Cancel = 5,
    /// <summary>
    /// 执行结束
    /// </summary>
    [Description("执行结束")]
    [ProtoEnum(Name = "End")]
    End = 6,
    // the condition server's trigger-order states (Flight's CondiConvert)
    [Description("信号触发,等待开始")] Touch = Triggered, [Description("初始化")] Untouch = Init, PartTraded = 7, AllTraded = 8, NotTraded = 9, Expired = 10,
    // Flight.Product's reposition list names the seven states in the same order (its switch lists them so): waiting ones, running ones (a paused one is mid-run), ended ones
    [Description("初始化")] Initialized = Init, [Description("计算中")] Appending = Calculating, [Description("信号触发,等待开始")] Waiting = Triggered, [Description("暂停中")] CancelCloseOrder = Paused,
    [Description("执行中")] Running = Execution, [Description("已取消")] Canceling = Cancel, [Description("执行结束")] Finished = End,
}

/// <summary>
/// 移仓操作
/// </summary>
[ProtoContract]
public enum RepositionConditionType
{
    /// <summary>
    /// 直接移仓
    /// </summary>
    [Description("直接移仓")]
    [ProtoEnum(Name = "StartStraight")]
    StartStraight = 0,
    /// <summary>
    /// 到期自动移仓
    /// </summary>
    [Description("到期自动移仓")]
    [ProtoEnum(Name = "SetStartDate")]
    SetStartDate = 1,
    /// <summary>
    /// 跟随主力合约切换
    /// </summary>
    [Description("跟随主力移仓")]
    [ProtoEnum(Name = "FollwMainForce")]
    FollwMainForce = 2,
    /// <summary>
    /// 固点点差移仓
    /// </summary>
    [Description("固定价差移仓")]
    [ProtoEnum(Name = "FixedPriceSpread")]
    FixedPriceSpread = 3,
    // the condition server's reposition condition codes (Flight's CondiConvert)
    PriceOnly = 4, TimeOnly = 5, TimeFirst = 6, PriceFirst = 7,
    None = -1, TriggerRepositionLastPrice = 8, // Product.Data's reposition orders
    // names the reposition windows spell
    [Description("到期自动移仓")] FixedTime = SetStartDate, [Description("直接移仓")] StartUpDelay = StartStraight, [Description("跟随主力移仓")] FollowMainContract = FollwMainForce, [Description("跟随主力移仓")] ByMain = FollwMainForce, [Description("固定价差移仓")] FollowMainOther = FixedPriceSpread,
}

/// <summary>
/// 移仓信号条件类型
/// </summary>
[ProtoContract]
public enum RepositionType
{
    /// <summary>
    /// 时间间隔
    /// </summary>
    [Description("时间间隔")]
    [ProtoEnum(Name = "TimeInterval")]
    TimeInterval = 0,
    /// <summary>
    /// 固定价差
    /// </summary>
    [Description("固定价差")]
    [ProtoEnum(Name = "FixedSpread")]
    FixedSpread = 1,
    Chase = 2, NotChase = 3, // the condition server's chase codes (Flight's CondiConvert)
    Privotec310 = 4, // Product.Data's reposition orders
    // Flight.Product's reposition window: a fixed-time reposition reissues at an interval, the spread modes restrict to a fixed spread
    [Description("时间间隔")] Reissue = TimeInterval, [Description("固定价差")] Restrict = FixedSpread,
}


/// <summary>
/// 止盈止损类型
/// </summary>
[ProtoContract]
public enum StopType
{
    /// <summary>
    /// 止盈
    /// </summary>
    [Description("止盈")]
    [ProtoEnum(Name = "StopProfit")]
    StopProfit = 1,

    /// <summary>
    /// 止损
    /// </summary>
    [Description("止损")]
    [ProtoEnum(Name = "StopLoss")]
    StopLoss = 2,

    /// <summary>
    /// 保本
    /// </summary>
    [Description("保本")]
    [ProtoEnum(Name = "BreakEvent")]
    BreakEvent = 3,
    [Description("止盈")] StopWin = StopProfit, // Flight.BusinessModule's stop-loss-open name
    [Description("止盈")] TakeProfit = StopProfit, // Flight.Product's confirm-window name
    [Description("保本")] Breakeven = BreakEvent, // Flight.Product's modify-window name
    DynamicStopLoss = 4, // the condition server's trailing stop-loss (Flight's CondiConvert)
    NaActive = 5, // the tool bar's position tags count stop orders of this type apart from take-profit and stop-loss
    // Flight.Product's stop grid: break-even, and the stop-loss that carries a tracking unit (the condition window attaches it only to the stop-loss)
    [Description("保本")] BreakEven = BreakEvent, [Description("止损")] LPRT = StopLoss,
    // Flight.Product's stop windows: the break-even tab, and the price input's take-profit (its fixed "profit" label when the position gains) and stop-loss (its fixed "loss" label when the position loses)
    [Description("保本")] StopProtection = BreakEvent, [Description("止盈")] WholePart = StopProfit, [Description("止损")] MarginPart = StopLoss,
}

/// <summary>
/// 切换，添加，修改账户的类型
/// </summary>
[ProtoContract]
public enum MutliTradeAccountOperate
{
    /// <summary>
    /// 添加账户
    /// </summary>
    [ProtoEnum(Name = "AddAccount")]
    AddAccount = 0,
    /// <summary>
    /// 移除账户
    /// </summary>
    [ProtoEnum(Name = "RemoveAccount")]
    RemoveAccount = 1,
    /// <summary>
    /// 修改账户用户名
    /// </summary>
    [ProtoEnum(Name = "ModifyAccountUserName")]
    ModifyAccountUserName = 2,
    /// <summary>
    /// 修改账户组
    /// </summary>
    [ProtoEnum(Name = "ChangeAccountGroup")]
    ChangeAccountGroup = 3,
    /// <summary>
    /// 账户上调到最上
    /// </summary>
    [ProtoEnum(Name = "UpAccountToTop")]
    UpAccountToTop = 4,
    /// <summary>
    /// 设置委托分配数量
    /// </summary>
    [ProtoEnum(Name = "SetAccountUserOrderShare")]
    SetAccountUserOrderShare = 5,
    // the names Product.Data's account manager raises
    ADD = AddAccount, DELETE = RemoveAccount, NAMECHANGED = ModifyAccountUserName, GROUPCHANGED = ChangeAccountGroup, RANDEM = UpAccountToTop, ORDERSHARECHANGED = SetAccountUserOrderShare,
    // the names Flight.Product's account lists read (a renamed account is redrawn)
    DeleteAccount = RemoveAccount, Edit = ModifyAccountUserName, Invalidate = ModifyAccountUserName, MovedGroup = ChangeAccountGroup,
}

/// <summary>
/// PageControl  页面索引
/// </summary>
[ProtoContract]
public enum TabPage
{
    /// <summary>
    /// 自定义套利
    /// </summary>
    [ProtoEnum(Name = "DiyArbitrage")]
    DiyArbitrage = 0,
    /// <summary>
    /// 智能交易
    /// </summary>
    [ProtoEnum(Name = "SmartTrade")]
    SmartTrade = 1,
    /// <summary>
    /// 持仓管理
    /// </summary>
    [ProtoEnum(Name = "RePosition")]
    RePosition = 2,

    SmartOrder = SmartTrade,
    // the strategy-management page Product.Base's F12 entry opens
    StrategyManageMe = 3,
    // Flight.Product's reposition window opens the strategy-management page; its DIY-arbitrage board opens the arbitrage page
    StrategyManagement = StrategyManageMe, EArbitrageStrategy = DiyArbitrage,
}

/// <summary>
/// 端类型
/// </summary>
public enum SourceType
{
    /// <summary>
    /// PC端
    /// </summary>
    PC = 0,

    /// <summary>
    /// app端
    /// </summary>
    APP = 1,

    /// <summary>
    /// SDK端
    /// </summary>
    SDK = 2,

    /// <summary>
    /// trader端
    /// </summary>
    Trader = 3,

    /// <summary>
    /// condition端
    /// </summary>
    Condition = 4,

    /// <summary>
    /// HttpGateway端
    /// </summary>
    HttpGateway = 5,
    // the names the condition server sends (Flight's CondiConvert)
    SourceType_PC = PC, SourceType_APP = APP, SourceType_SDK = SDK, SourceType_Trader = Trader, SourceType_Condition = Condition, SourceType_HttpGateway = HttpGateway,
}

/// <summary>
/// 策略类型
/// </summary>
[ProtoContract]
public enum StrategyType
{
    /// <summary>
    /// 智能交易
    /// </summary>
    [Description("智能交易")]
    [ProtoEnum(Name = "SmartTrade")]
    SmartTrade = 0,
    /// <summary>
    /// 网格策略
    /// </summary>
    [Description("网格策略")]
    [ProtoEnum(Name = "GridStrategy")]
    GridStrategy = 1,

    /// <summary>
    /// 移仓助手
    /// </summary>
    [Description("移仓助手")]
    [ProtoEnum(Name = "MovingAssistant")]
    MovingAssistant = 2,

    /// <summary>
    /// 自定义套利
    /// </summary>
    [Description("自定义套利")]
    [ProtoEnum(Name = "DiyArbitrage")]
    DiyArbitrage = 3,
    [Description("网格策略")] Grid = GridStrategy,
    // the smart-trade strategy grid's name for its rows
    [Description("智能交易")] Bench = SmartTrade,
}

/// <summary>
/// 方案类型
/// </summary>
[ProtoContract]
public enum ProjectType
{
    /// <summary>
    /// 当前方案
    /// </summary>
    [Description("当前方案")]
    [ProtoEnum(Name = "Current")]
    Current = 1,
    /// <summary>
    /// 上次使用的方案
    /// </summary>
    [Description("上次使用的方案")]
    [ProtoEnum(Name = "LastUsed")]
    LastUsed = 2,
    /// <summary>
    /// 我的方案
    /// </summary>
    [Description("我的方案")]
    [ProtoEnum(Name = "Mine")]
    Mine = 3,
    // the folder names Product.Data's multi-screen projects are kept under (an unset type is the default one)
    DefaultConfig = 0, Talisman = 4,
}

/// <summary>
/// 追单策略
/// </summary>
public enum UnInitiativeFollowType
{
    /// <summary>
    /// Follow is 0, so a default-initialized setting means immediate follow-up rather than no
    /// follow-up.
    /// </summary>
    [Description("立即追单")]
    Follow = 0,
    [Description("条件追单")]
    FollowConditionally = 1,
    [Description("不追单")]
    NoFollow = 2,
    [Description("立即追单")] UseCounterPrice = Follow, [Description("条件追单")] HangSheetAgainstPrice = FollowConditionally,
    // the DIY-arbitrage state machine's (Flight.BusinessModule) names: a follow at once, a follow on the contract's tick offset, no follow (only the leg risk attach)
    [Description("立即追单")] PRICE_FOLLOW = Follow, [Description("条件追单")] CONDITIONALLY_ADVANCED_FOLLOW = FollowConditionally, [Description("不追单")] LEG_RISK_ATTACH = NoFollow,
    // the DIY-arbitrage contract's (Jalsavan.Sdk) names: chase at once, wait passively until the book moves, no follow
    [Description("立即追单")] Chase = Follow, [Description("条件追单")] Passive = FollowConditionally, [Description("不追单")] None = NoFollow,
    // Flight.Product's arbitrage windows: a follow at the market at once; the leg whose risk-attach box the order control shows (the state machine reads that box only for it)
    [Description("立即追单")] FollowMarket = Follow, [Description("不追单")] StrictFollow = NoFollow,
}

/// <summary>
/// 成员位置（委托组）
/// </summary>
[ProtoContract]
public enum UseTraderMember
{
    /// <summary>
    /// 内置到主程序的交易器
    /// </summary>
    [ProtoEnum(Name = "MainTrade")]
    MainTrade = 0,
    /// <summary>
    /// 多账户控制程序的交易器
    /// </summary>
    [ProtoEnum(Name = "DiyMultiTrade")]
    DiyMultiTrade = 1,
    /// <summary>
    /// 期权的交易器
    /// </summary>
    StockOptionMainTrade = 2,
    /// <summary>
    /// 股票
    /// </summary>
    Stock = 3,
    /// <summary>
    /// Values are sequential, not bit flags. All is the single value 5 and cannot be built by
    /// combining the other members.
    /// </summary>
    [ProtoEnum(Name = "Test")]
    Test = 4,
    /// <summary>
    /// 所有账户
    /// </summary>
    [ProtoEnum(Name = "All")]
    All = 5,
    MethodModule = 6,
    // the other modules that hold a trade connection, as their callers name them
    ALL = All, Condi, Trade, StockOption, Future, Show, DealCenter, MultiTrade, ProUI, TradeAndStockOption, Aggregation, Quote,
    TopScriptTrader, UseTraderUI, AccountInfo, FullBroker, FutOrder, GridStrategy, Login, Member, MultitTradeContr, OnlyStockFuture,
    Operation, TradeCall, TradePrefund, TradeTerminal,
    // Product.IntelligenceTrade logs its accounts in through Flight.Product's TradeLoginManager (as Quote) and out as Window: one use, or the logout
    // would leave the connection held (no known value for either; values chosen here)
    Window = Quote,
    获取连接延时 = Test, // Flight.Product's speed test: the callers it connects only to measure each address's latency
}


/// <summary>
/// 期权虚实值类型
/// </summary>
public enum OptionMoneyType
{
    /// <summary>
    /// 虚值
    /// </summary>
    [Description("虚值")]
    OutofTheMoney = 0,
    /// <summary>
    /// 平值
    /// </summary>
    [Description("平值")]
    AtTheMoney = 1,
    /// <summary>
    /// 实值
    /// </summary>
    [Description("实值")]
    InTheMoney = 2,
    // the money type the margin formulas test against (not in the money)
    [Description("虚值")] NearestMoney = OutofTheMoney,
    // Flight.BusinessModule's TradeHelper names (None: not in the money, as it returns for out-of-money options)
    [Description("虚值")] None = OutofTheMoney, [Description("平值")] Flat = AtTheMoney, [Description("实值")] InMoney = InTheMoney,
}

/// <summary>
/// Only the numeric values 0 and 1 identify the side in serialized data. C is 0 and is therefore
/// also what an unset side reads as.
/// </summary>
[ProtoContract]
public enum OptionSide
{
    /// <summary>
    /// 看涨
    /// </summary>
    [Description("看涨")]
    [ProtoEnum(Name = "C")]
    C = 0,
    /// <summary>
    /// 看跌
    /// </summary>
    [Description("看跌")]
    [ProtoEnum(Name = "p")]
    P = 1,
    // No second names: Code_F joins the side's name into an option's order code.
}
