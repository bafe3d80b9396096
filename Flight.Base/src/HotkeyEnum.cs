/*
 * Defines the whole catalogue of hotkey commands as one enum that protobuf-net can serialize. Each
 * member pairs a numeric value with a HotKeyDescriptor that holds a default key text, a
 * KeyTypeEnum category, a Chinese display label and four boolean flags. Regions group the members,
 * and the category follows the region, except that the quick-entry members and Next_Tab through
 * NumberEight use Trade. Every member up to ReplayRealtime passes true as the second flag, and
 * every member from EscExtension on passes false. Values cover 0 to 153 with 126 unassigned, plus
 * a run from 200 to 213; DrawLine-region members use DrawLine (3), never the Drawline (6) variant.
 */
using ProtoBuf;

namespace Flight.Base
{
    /// <summary>
    /// 快捷键
    /// </summary>
    [ProtoContract]
    public enum HotkeyEnum
    {
        #region 通用
        /// <summary>
        /// 返回上个页面
        /// </summary>
        [ProtoEnum(Name = "GroupReturnBackList")]
        [HotKeyDescriptor("Esc(Backspace)", KeyTypeEnum.Common, "返回上个页面", false, true, true, true)]
        GroupReturnBackList = 0,

        /// <summary>
        /// 分时页面下切换合约
        /// </summary>
        [ProtoEnum(Name = "TrendChangeSecurity")]
        [HotKeyDescriptor("Ctrl+鼠标滚轮", KeyTypeEnum.Common, "分时页面下切换合约", true, true, false, true)]
        TrendChangeSecurity = 1,

        /// <summary>
        /// 缩放K线
        /// </summary>
        [ProtoEnum(Name = "ScalingKLine")]
        [HotKeyDescriptor("鼠标滚轮", KeyTypeEnum.Common, "缩放K线", true, true, false, true)]
        ScalingKLine = 2,

        /// <summary>
        /// 隐藏
        /// </summary>
        [ProtoEnum(Name = "BossKey")]
        [HotKeyDescriptor("Alt+Z", KeyTypeEnum.Common, "快速隐藏", true, true, true, false)]
        BossKey = 3,

        /// <summary>
        /// 盘口显隐
        /// </summary>
        [ProtoEnum(Name = "PkPositionVisible")]
        [HotKeyDescriptor("Ctrl+L", KeyTypeEnum.Common, "盘口显隐", true, true, true, false)]
        PkPositionVisible = 4,

        /// <summary>
        /// 全屏展示
        /// </summary>
        [ProtoEnum(Name = "FullScreenDisplay")]
        [HotKeyDescriptor("Ctrl+W", KeyTypeEnum.Common, "全屏展示", true, true, true, false)]
        FullScreenDisplay = 5,

        /// <summary>
        /// 打开/关闭键盘精灵
        /// </summary>
        [ProtoEnum(Name = "KeyboardWizard")]
        [HotKeyDescriptor("Alt+W", KeyTypeEnum.Common, "打开/关闭键盘精灵", false, true, true, true)]
        KeyboardWizard = 6,

        /// <summary>
        /// 打开/关闭测量工具
        /// </summary>
        [ProtoEnum(Name = "MeasurementTool")]
        [HotKeyDescriptor("无", KeyTypeEnum.Common, "打开/关闭测量工具", true, true, true, false)]
        MeasurementTool = 7,

        /// <summary>
        /// 截图
        /// </summary>
        [ProtoEnum(Name = "ScreenShotShare")]
        [HotKeyDescriptor("无", KeyTypeEnum.Common, "截图", true, true, true, false)]
        ScreenShotShare = 8,

        /// <summary>
        /// 调出持仓分析页面
        /// </summary>
        [ProtoEnum(Name = "ShowPositionAnalysis")]
        [HotKeyDescriptor("无", KeyTypeEnum.Common, "调出持仓分析页面", true, true, true, false)]
        ShowPositionAnalysis = 9,

        /// <summary>
        /// 查看所属板块
        /// </summary>
        [ProtoEnum(Name = "BelongBlock")]
        [HotKeyDescriptor("Ctrl+R", KeyTypeEnum.Common, "查看所属板块", true, true, true, false)]
        BelongBlock = 10,

        /// <summary>
        /// 便签
        /// </summary>
        [ProtoEnum(Name = "SecurityNote")]
        [HotKeyDescriptor("Alt+Q", KeyTypeEnum.Common, "便签", true, true, true, false)]
        SecurityNote = 11,

        /// <summary>
        /// 前复权
        /// </summary>
        [ProtoEnum(Name = "FrountFuQuan")]
        [HotKeyDescriptor("Ctrl+Q", KeyTypeEnum.Common, "前复权", true, true, true, false)]
        FrountFuQuan = 12,

        /// <summary>
        /// 后复权
        /// </summary>
        [ProtoEnum(Name = "BackFuQuan")]
        [HotKeyDescriptor("Ctrl+B", KeyTypeEnum.Common, "后复权", true, true, true, false)]
        BackFuQuan = 13,

        /// <summary>
        /// 浮窗隐藏
        /// </summary>
        [ProtoEnum(Name = "FloatWindowShow")]
        [HotKeyDescriptor("Ctrl+F", KeyTypeEnum.Common, "浮窗隐藏", true, true, true, false)]
        FloatWindowShow = 14,

        /// <summary>
        /// 返回自选
        /// </summary>
        [ProtoEnum(Name = "ReturnBackToFavouritePage")]
        [HotKeyDescriptor("06+Enter(F6)", KeyTypeEnum.Common, "返回自选列表页面", false, true, true, false)]
        ReturnBackToFavouritePage = 15,

        /// <summary>
        /// 加入自选
        /// </summary>
        [ProtoEnum(Name = "InsertFavouritePage")]
        [HotKeyDescriptor("Insert", KeyTypeEnum.Common, "加入自选", false, true, true, true)]
        InsertFavouritePage = 16,
        /// <summary>
        /// 删除自选
        /// </summary>
        [ProtoEnum(Name = "DeleteFavouritePage")]
        [HotKeyDescriptor("Delete", KeyTypeEnum.Common, "删除自选", false, true, true, true)]
        DeleteFavouritePage = 17,

        /// <summary>
        /// K线查看历史分时
        /// </summary>
        [ProtoEnum(Name = "HistoryKLine")]
        [HotKeyDescriptor("鼠标双击", KeyTypeEnum.Common, "K线查看历史分时", false, true, true, true)]
        HistoryKLine = 18,

        /// <summary>
        /// 在K线页面缩小K线
        /// </summary>
        [ProtoEnum(Name = "MoveDown")]
        [HotKeyDescriptor("↓", KeyTypeEnum.Common, "在K线页面缩小K线", false, true, true, true)]
        MoveDown = 19,

        /// <summary>
        /// 在K线页面放大K线
        /// </summary>
        [ProtoEnum(Name = "MoveUp")]
        [HotKeyDescriptor("↑", KeyTypeEnum.Common, "在K线页面放大K线", false, true, true, true)]
        MoveUp = 20,

        /// <summary>
        /// 向右移动列
        /// </summary>
        [ProtoEnum(Name = "MoveRight")]
        [HotKeyDescriptor("→", KeyTypeEnum.Common, "向右移动列", false, true, true, true)]
        MoveRight = 21,

        /// <summary>
        /// 向左移动列
        /// </summary>
        [ProtoEnum(Name = "MoveLeft")]
        [HotKeyDescriptor("←", KeyTypeEnum.Common, "向左移动列", false, true, true, true)]
        MoveLeft = 22,

        /// <summary>
        /// 关闭软件
        /// </summary>
        [ProtoEnum(Name = "CloseClient")]
        [HotKeyDescriptor("Alt+F4", KeyTypeEnum.Common, "关闭软件", false, true, true, true)]
        CloseClient = 23,

        /// <summary>
        /// 列表向上翻页
        /// </summary>
        [ProtoEnum(Name = "PageUp")]
        [HotKeyDescriptor("PageUp", KeyTypeEnum.Common, "列表向上翻页", false, true, true, true)]
        PageUp = 24,

        /// <summary>
        /// 列表向下翻页
        /// </summary>
        [ProtoEnum(Name = "PageDown")]
        [HotKeyDescriptor("PageDown", KeyTypeEnum.Common, "列表向下翻页", false, true, true, true)]
        PageDown = 25,
        #endregion

        #region 行情
        /// <summary>
        /// 成交明细
        /// </summary>
        [ProtoEnum(Name = "TransactionDetails")]
        [HotKeyDescriptor("01+Enter(F1)", KeyTypeEnum.Quote, "成交明细", false, true, true, false)]
        TransactionDetails = 26,

        /// <summary>
        /// 价量分布
        /// </summary>
        [ProtoEnum(Name = "PriceDistribution")]
        [HotKeyDescriptor("02+Enter(F2)", KeyTypeEnum.Quote, "价量分布", false, true, true, false)]
        PriceDistribution = 27,

        /// <summary>
        /// 上证领先
        /// </summary>
        [ProtoEnum(Name = "ShangZhengIndex")]
        [HotKeyDescriptor("03+Enter(F3)", KeyTypeEnum.Quote, "上证领先", false, true, true, false)]
        ShangZhengIndex = 28,

        /// <summary>
        /// 深证领先
        /// </summary>
        [ProtoEnum(Name = "ShenZhengIndex")]
        [HotKeyDescriptor("04+Enter(F4)", KeyTypeEnum.Quote, "深证领先", false, true, true, false)]
        ShenZhengIndex = 29,

        /// <summary>
        /// F10合约资料
        /// </summary>
        [ProtoEnum(Name = "SecurityInfoF10")]
        [HotKeyDescriptor("10+Enter(F10)", KeyTypeEnum.Quote, "分时页面F10合约资料", false, true, true, false)]
        SecurityInfoF10 = 30,

        /// <summary>
        /// 沪深A股涨幅排名
        /// </summary>
        [ProtoEnum(Name = "HSARanking")]
        [HotKeyDescriptor("60+Enter", KeyTypeEnum.Quote, "沪深A股涨幅排名", false, true, true, false)]
        HSARanking = 31,

        /// <summary>
        /// 上海A股涨幅排名
        /// </summary>
        [ProtoEnum(Name = "SHARanking")]
        [HotKeyDescriptor("61+Enter", KeyTypeEnum.Quote, "上海A股涨幅排名", false, true, true, false)]
        SHARanking = 32,

        /// <summary>
        /// 深圳A股涨幅排名
        /// </summary>
        [ProtoEnum(Name = "SZARanking")]
        [HotKeyDescriptor("63+Enter", KeyTypeEnum.Quote, "深圳A股涨幅排名", false, true, true, false)]
        SZARanking = 33,

        /// <summary>
        /// 沪深A股/期货综合排名
        /// </summary>
        [ProtoEnum(Name = "HSAFutureRanking")]
        [HotKeyDescriptor("80+Enter", KeyTypeEnum.Quote, "沪深A股/期货综合排名", false, true, true, false)]
        HSAFutureRanking = 34,

        /// <summary>
        /// 上海A股综合排名
        /// </summary>
        [ProtoEnum(Name = "SHAFutureRanking")]
        [HotKeyDescriptor("81+Enter", KeyTypeEnum.Quote, "上海A股综合排名", false, true, true, false)]
        SHAFutureRanking = 35,

        /// <summary>
        /// 深圳A股综合排名
        /// </summary>
        [ProtoEnum(Name = "SZAFutureRanking")]
        [HotKeyDescriptor("83+Enter", KeyTypeEnum.Quote, "深圳A股综合排名", false, true, true, false)]
        SZAFutureRanking = 36,

        /// <summary>
        /// 沪深板块
        /// </summary>
        [ProtoEnum(Name = "HSPlate")]
        [HotKeyDescriptor("94+Enter", KeyTypeEnum.Quote, "沪深板块", false, true, true, false)]
        HSPlate = 37,

        /// <summary>
        /// 1分钟K线
        /// </summary>
        [ProtoEnum(Name = "M1Kline")]
        [HotKeyDescriptor("M1(31)+Enter", KeyTypeEnum.Quote, "1分钟K线", false, true, true, false)]
        M1Kline = 38,

        /// <summary>
        /// 5分钟K线
        /// </summary>
        [ProtoEnum(Name = "M5Kline")]
        [HotKeyDescriptor("M5(32)+Enter", KeyTypeEnum.Quote, "5分钟K线", false, true, true, false)]
        M5Kline = 39,

        /// <summary>
        /// 15分钟K线
        /// </summary>
        [ProtoEnum(Name = "M15Kline")]
        [HotKeyDescriptor("M15(33)+Enter", KeyTypeEnum.Quote, "15分钟K线", false, true, true, false)]
        M15Kline = 40,

        /// <summary>
        /// 30分钟K线
        /// </summary>
        [ProtoEnum(Name = "M30Kline")]
        [HotKeyDescriptor("M30(34)+Enter", KeyTypeEnum.Quote, "30分钟K线", false, true, true, false)]
        M30Kline = 41,

        /// <summary>
        /// 60分钟K线
        /// </summary>
        [ProtoEnum(Name = "M60Kline")]
        [HotKeyDescriptor("M60(35)+Enter", KeyTypeEnum.Quote, "60分钟K线", false, true, true, false)]
        M60Kline = 42,

        /// <summary>
        /// 日K线
        /// </summary>
        [ProtoEnum(Name = "DayKline")]
        [HotKeyDescriptor("Day(36)+Enter", KeyTypeEnum.Quote, "日K线", false, true, true, false)]
        DayKline = 43,

        /// <summary>
        /// 周K线
        /// </summary>
        [ProtoEnum(Name = "WeekKline")]
        [HotKeyDescriptor("Week(37)+Enter", KeyTypeEnum.Quote, "周线", false, true, true, false)]
        WeekKline = 44,

        /// <summary>
        /// 月K线
        /// </summary>
        [ProtoEnum(Name = "MonthKline")]
        [HotKeyDescriptor("Month(38)+Enter", KeyTypeEnum.Quote, "月线", false, true, true, false)]
        MonthKline = 45,

        /// <summary>
        /// 季K线
        /// </summary>
        [ProtoEnum(Name = "SeasKline")]
        [HotKeyDescriptor("Seas(39)+Enter", KeyTypeEnum.Quote, "季线", false, true, true, false)]
        SeasKline = 46,

        /// <summary>
        /// 年K线
        /// </summary>
        [ProtoEnum(Name = "YearKline")]
        [HotKeyDescriptor("Year+Enter", KeyTypeEnum.Quote, "年线", false, true, true, false)]
        YearKline = 47,

        #endregion

        #region 交易
        /// <summary>
        /// 下单工具条显隐
        /// </summary>
        [ProtoEnum(Name = "TradeToolBarVisible")]
        [HotKeyDescriptor("Ctrl+`", KeyTypeEnum.Trade, "下单工具条显隐", true, true, true, false)]
        TradeToolBarVisible = 48,

        /// <summary>
        /// 键盘下单
        /// </summary>
        [ProtoEnum(Name = "KeyBoardOrder")]
        [HotKeyDescriptor("Ctrl+J", KeyTypeEnum.Trade, "键盘下单", true, true, true, false)]
        KeyBoardOrder = 49,

        /// <summary>
        /// 旋风下单
        /// </summary>
        [ProtoEnum(Name = "MouseOrder")]
        [HotKeyDescriptor("Ctrl+U", KeyTypeEnum.Trade, "旋风下单", true, true, true, false)]
        MouseOrder = 50,

        /// <summary>
        /// 账户查询与密码修改
        /// </summary>
        [ProtoEnum(Name = "AccountAndPassword")]
        [HotKeyDescriptor("Ctrl+3", KeyTypeEnum.Trade, "账户查询与密码修改", true, true, true, false)]
        AccountAndPassword = 51,

        /// <summary>
        /// 保证金监控中心
        /// </summary>
        [ProtoEnum(Name = "MaiginMonitoring")]
        [HotKeyDescriptor("Ctrl+2", KeyTypeEnum.Trade, "保证金监控中心", true, true, true, false)]
        MaiginMonitoring = 52,

        /// <summary>
        /// 银期转账
        /// </summary>
        [ProtoEnum(Name = "BankTransfer")]
        [HotKeyDescriptor("Ctrl+1", KeyTypeEnum.Trade, "银期转账", true, true, true, false)]
        BankTransfer = 53,

        /// <summary>
        /// 交易模块嵌入
        /// </summary>
        [ProtoEnum(Name = "TradeEmbedded")]
        [HotKeyDescriptor("Ctrl+Shift+A", KeyTypeEnum.Trade, "交易模块嵌入", true, true, true, false)]
        TradeEmbedded = 54,

        /// <summary>
        /// 交易模块布局
        /// </summary>
        [ProtoEnum(Name = "TradeLayout")]
        [HotKeyDescriptor("Ctrl+Shift+B", KeyTypeEnum.Trade, "交易模块布局", true, true, true, false)]
        TradeLayout = 55,

        /// <summary>
        /// 交易模块刷新
        /// </summary>
        [ProtoEnum(Name = "TradeRefresh")]
        [HotKeyDescriptor("Ctrl+Shift+C", KeyTypeEnum.Trade, "交易模块刷新", true, true, true, false)]
        TradeRefresh = 56,

        /// <summary>
        /// 交易模块设置
        /// </summary>
        [ProtoEnum(Name = "TradeSetting")]
        [HotKeyDescriptor("Ctrl+Shift+D", KeyTypeEnum.Trade, "交易模块设置", true, true, true, false)]
        TradeSetting = 57,

        /// <summary>
        /// 交易模块盘口切换
        /// </summary>
        [ProtoEnum(Name = "TradeSwitch")]
        [HotKeyDescriptor("Ctrl+Shift+E", KeyTypeEnum.Trade, "交易模块盘口切换", true, true, true, false)]
        TradeSwitch = 58,

        /// <summary>
        /// 锁定交易品种输入框
        /// </summary>
        [ProtoEnum(Name = "TradeLockTextBox")]
        [HotKeyDescriptor("Ctrl+Shift+F", KeyTypeEnum.Trade, "锁定交易品种输入框", true, true, true, false)]
        TradeLockTextBox = 59,

        /// <summary>
        /// 交易手数输入框恢复默认手数
        /// </summary>
        [ProtoEnum(Name = "TradeRecover")]
        [HotKeyDescriptor("Ctrl+Shift+R", KeyTypeEnum.Trade, "交易手数输入框恢复默认手数", true, true, true, false)]
        TradeRecover = 60,

        /// <summary>
        /// 交易主页面显隐
        /// </summary>
        [ProtoEnum(Name = "TradeMainWindowVisible")]
        [HotKeyDescriptor("空格", KeyTypeEnum.Trade, "交易主页面显隐", true, true, true, false)]
        TradeMainWindowVisible = 61,

        /// <summary>
        /// The descriptor and ProtoEnum attributes sit in the reverse order here. C# attribute
        /// order has no effect, so this entry reads the same as the ones above. The stock-option
        /// entries from 62 to 66 use Alt with the same digit or key that the futures entries use
        /// with Ctrl.
        /// </summary>
        [HotKeyDescriptor("Alt+空格", KeyTypeEnum.Trade, "股票期权交易主页面显隐", true, true, true, false)]
        [ProtoEnum(Name = "StockOptionTradeMainWindowVisible")]
        StockOptionTradeMainWindowVisible = 62,

        /// <summary>
        /// Stock-option counterpart of AccountAndPassword (Ctrl+3), on Alt+3.
        /// </summary>
        [HotKeyDescriptor("Alt+3", KeyTypeEnum.Trade, "股票期权账户查询与密码修改", true, true, true, false)]
        [ProtoEnum(Name = "StockOptionAccountAndPassword")]
        StockOptionAccountAndPassword = 63,

        /// <summary>
        /// Stock-option counterpart of MaiginMonitoring (Ctrl+2), on Alt+2.
        /// </summary>
        [HotKeyDescriptor("Alt+2", KeyTypeEnum.Trade, "股票期权保证金监控中心", true, true, true, false)]
        [ProtoEnum(Name = "StockOptionMaiginMonitoring")]
        StockOptionMaiginMonitoring = 64,

        /// <summary>
        /// Stock-option counterpart of BankTransfer (Ctrl+1), on Alt+1.
        /// </summary>
        [HotKeyDescriptor("Alt+1", KeyTypeEnum.Trade, "股票期权银期转账", true, true, true, false)]
        [ProtoEnum(Name = "StockOptionBankTransfer")]
        StockOptionBankTransfer = 65,

        /// <summary>
        /// Alt+0 closes stock-option trading; the futures counterpart is CloseTradeMainWindow on
        /// Ctrl+E. protobuf-net writes enums by numeric value, so every explicit number in this
        /// enum must stay fixed once stored data exists.
        /// </summary>
        [HotKeyDescriptor("Alt+0", KeyTypeEnum.Trade, "关闭股票期权交易", true, true, true, false)]
        [ProtoEnum(Name = "StockOptionCloseTradeMainWindow")]
        StockOptionCloseTradeMainWindow = 66,

        /// <summary>
        /// This entry has no ProtoEnum attribute. protobuf-net still serializes it by its value 67,
        /// but its schema name falls back to the member name.
        /// </summary>
        [HotKeyDescriptor("Ctrl+E", KeyTypeEnum.Trade, "关闭交易", true, true, true, false)]
        CloseTradeMainWindow = 67,
        /// <summary>
        /// 条件单
        /// </summary>
        [ProtoEnum(Name = "TradeCondition")]
        [HotKeyDescriptor("Alt+F2", KeyTypeEnum.Trade, "条件单", true, true, true, false)]
        TradeCondition = 68,

        /// <summary>
        /// 画线下单
        /// </summary>
        [ProtoEnum(Name = "TradeDrawLine")]
        [HotKeyDescriptor("Alt+F1", KeyTypeEnum.Trade, "画线下单", true, true, true, false)]
        TradeDrawLine = 69,

        /// <summary>
        /// 止损开仓
        /// </summary>
        [ProtoEnum(Name = "TradeStopLoss")]
        [HotKeyDescriptor("Alt+F3", KeyTypeEnum.Trade, "止损开仓", true, true, true, false)]
        TradeStopLoss = 70,

        /// <summary>
        /// 自定义比价套利交易下单
        /// </summary>
        [ProtoEnum(Name = "DiyArbitrageTrade")]
        [HotKeyDescriptor("F7", KeyTypeEnum.Trade, "自定义套利交易下单", true, true, true, false)]
        DiyArbitrageTrade = 71,

        /// <summary>
        /// 策略管理
        /// </summary>
        [ProtoEnum(Name = "StrategyManagement")]
        [HotKeyDescriptor("F9", KeyTypeEnum.Trade, "策略管理", true, true, true, false)]
        StrategyManagement = 72,
        #endregion

        #region 画线
        /// <summary>
        /// 删除止盈止损线
        /// </summary>
        [ProtoEnum(Name = "DeleteStopLine")]
        [HotKeyDescriptor("无", KeyTypeEnum.DrawLine, "止盈止损线删除", true, true, true, false)]
        DeleteStopLine = 73,

        /// <summary>
        /// 修改止盈止损线
        /// </summary>
        [ProtoEnum(Name = "MotifyStopLine")]
        [HotKeyDescriptor("无", KeyTypeEnum.DrawLine, "止盈止损线修改", true, true, true, false)]
        MotifyStopLine = 74,

        /// <summary>
        /// 锁定止盈止损线
        /// </summary>
        [ProtoEnum(Name = "LockStopLine")]
        [HotKeyDescriptor("无", KeyTypeEnum.DrawLine, "止盈止损线锁定/解锁", true, true, true, false)]
        LockStopLine = 75,

        /// <summary>
        /// 调出画线面板
        /// </summary>
        [ProtoEnum(Name = "OpenDrawLineTool")]
        [HotKeyDescriptor("F12", KeyTypeEnum.DrawLine, "调出画线面板", true, true, true, false)]
        OpenDrawLineTool = 76,

        /// <summary>
        /// 画线预警
        /// </summary>
        [ProtoEnum(Name = "DrawLineWarning")]
        [HotKeyDescriptor("Ctrl+F12", KeyTypeEnum.DrawLine, "画线预警", true, true, true, false)]
        DrawLineWarning = 77,

        /// <summary>
        /// 撤销上一步
        /// </summary>
        [ProtoEnum(Name = "DrawlineUndo")]
        [HotKeyDescriptor("Ctrl+Z", KeyTypeEnum.DrawLine, "撤销上一步", true, true, true, false)]
        DrawlineUndo = 78,

        /// <summary>
        /// 复制画线
        /// </summary>
        [ProtoEnum(Name = "DrawlineCopy")]
        [HotKeyDescriptor("Ctrl+C", KeyTypeEnum.DrawLine, "复制画线", true, true, true, false)]
        DrawlineCopy = 79,

        /// <summary>
        /// 隐藏画线
        /// </summary>
        [ProtoEnum(Name = "DrawlineHide")]
        [HotKeyDescriptor("Ctrl+Y", KeyTypeEnum.DrawLine, "隐藏画线", true, true, true, false)]
        DrawlineHide = 80,

        /// <summary>
        /// 删除画线
        /// </summary>
        [ProtoEnum(Name = "DrawlineDelete")]
        [HotKeyDescriptor("Ctrl+T", KeyTypeEnum.DrawLine, "删除画线", true, true, true, false)]
        DrawlineDelete = 81,

        /// <summary>
        /// 锁定/解锁画线
        /// </summary>
        [ProtoEnum(Name = "DrawlineLock")]
        [HotKeyDescriptor("Ctrl+G", KeyTypeEnum.DrawLine, "锁定/解锁画线", true, true, true, false)]
        DrawlineLock = 82,

        /// <summary>
        /// 调出画线属性
        /// </summary>
        [ProtoEnum(Name = "DrawlineShowProperty")]
        [HotKeyDescriptor("Ctrl+S", KeyTypeEnum.DrawLine, "调出画线属性", true, true, true, false)]
        DrawlineShowProperty = 83,

        /// <summary>
        /// 打开/关闭连续画线
        /// </summary>
        [ProtoEnum(Name = "DrawlineContinue")]
        [HotKeyDescriptor("Ctrl+O", KeyTypeEnum.DrawLine, "打开/关闭连续画线", true, true, true, false)]
        DrawlineContinue = 84,
        #endregion

        #region 图表-直播
        /// <summary>
        /// K线反向周期切换
        /// </summary>
        [ProtoEnum(Name = "KLineReverseSwitch")]
        [HotKeyDescriptor("Ctrl+F8", KeyTypeEnum.Chart, "K线反向周期切换", true, true, true, false)]
        KLineReverseSwitch = 85,

        /// <summary>
        /// 均线显隐
        /// </summary>
        [ProtoEnum(Name = "ChangeMAShow")]
        [HotKeyDescriptor("Tab", KeyTypeEnum.Chart, "均线显隐", true, true, true, false)]
        ChangeMAShow = 86,

        /// <summary>
        /// 四股分时同列
        /// </summary>
        [ProtoEnum(Name = "GroupMultipleOf4")]
        [HotKeyDescriptor("Ctrl+4", KeyTypeEnum.Chart, "四股分时同列", true, true, true, false)]
        GroupMultipleOf4 = 87,

        /// <summary>
        /// 九股分时同列
        /// </summary>
        [ProtoEnum(Name = "GroupMultipleOf9")]
        [HotKeyDescriptor("Ctrl+9", KeyTypeEnum.Chart, "九股分时同列", true, true, true, false)]
        GroupMultipleOf9 = 88,

        /// <summary>
        /// 十六股分时同列
        /// </summary>
        [ProtoEnum(Name = "GroupMultipleOf16")]
        [HotKeyDescriptor("Ctrl+6", KeyTypeEnum.Chart, "十六股分时同列", true, true, true, false)]
        GroupMultipleOf16 = 89,

        /// <summary>
        /// 二十五股分时同列
        /// </summary>
        [ProtoEnum(Name = "GroupMultipleOf25")]
        [HotKeyDescriptor("Ctrl+5", KeyTypeEnum.Chart, "二十五股分时同列", true, true, true, false)]
        GroupMultipleOf25 = 90,

        /// <summary>
        /// 多周期图
        /// </summary>
        [ProtoEnum(Name = "ShowMutilPeriod")]
        [HotKeyDescriptor("Alt+D", KeyTypeEnum.Chart, "多周期图", true, true, true, false)]
        ShowMutilPeriod = 91,

        /// <summary>
        /// 隐藏主图指标
        /// </summary>
        [ProtoEnum(Name = "HideMainTarget")]
        [HotKeyDescriptor("Alt+R", KeyTypeEnum.Chart, "隐藏主图指标", true, true, true, false)]
        HideMainTarget = 92,

        /// <summary>
        /// 切换K线副图指标
        /// </summary>
        [ProtoEnum(Name = "SwitchKLineAssistantTarget")]
        [HotKeyDescriptor("Home", KeyTypeEnum.Chart, "切换K线副图指标", true, true, true, false)]
        SwitchKLineAssistantTarget = 93,

        /// <summary>
        /// 反向切换K线副图指标
        /// </summary>
        [ProtoEnum(Name = "ReverseSwitchKLineAssistantTarget")]
        [HotKeyDescriptor("End", KeyTypeEnum.Chart, "反向切换K线副图指标", true, true, true, false)]
        ReverseSwitchKLineAssistantTarget = 94,

        /// <summary>
        /// 隐藏副图指标
        /// </summary>
        [ProtoEnum(Name = "HideAssistantTarget")]
        [HotKeyDescriptor("Alt+E", KeyTypeEnum.Chart, "隐藏副图指标", true, true, true, false)]
        HideAssistantTarget = 95,

        /// <summary>
        /// 品种叠加
        /// </summary>
        [ProtoEnum(Name = "SecuritiesOfSuperposition")]
        [HotKeyDescriptor("Alt+P", KeyTypeEnum.Chart, "品种叠加", true, true, true, false)]
        SecuritiesOfSuperposition = 96,

        /// <summary>
        /// 切换K线主图指标
        /// </summary>
        [ProtoEnum(Name = "SwitchKLineMainTarget")]
        [HotKeyDescriptor("Ctrl+=", KeyTypeEnum.Chart, "切换K线主图指标", true, true, true, false)]
        SwitchKLineMainTarget = 97,

        /// <summary>
        /// 反向切换K线主图指标
        /// </summary>
        [ProtoEnum(Name = "ReverseSwitchKLineMainTarget")]
        [HotKeyDescriptor("Ctrl+-", KeyTypeEnum.Chart, "反向切换K线主图指标", true, true, true, false)]
        ReverseSwitchKLineMainTarget = 98,

        /// <summary>
        /// K线左右边线互换
        /// </summary>
        [ProtoEnum(Name = "AxisOverTurn")]
        [HotKeyDescriptor("Ctrl+Alt+F", KeyTypeEnum.Chart, "K线坐标翻转", true, true, true, false)]
        AxisOverTurn = 99,

        /// <summary>
        /// 分时坐标切换
        /// </summary>
        [ProtoEnum(Name = "TrendAxisType")]
        [HotKeyDescriptor("Ctrl+Alt+Z", KeyTypeEnum.Chart, "分时坐标切换", true, true, true, false)]
        TrendAxisType = 100,

        /// <summary>
        /// 分时图与日K线图的切换
        /// </summary>
        [ProtoEnum(Name = "TrendSwitchToCandle")]
        [HotKeyDescriptor("05+Enter(F5)", KeyTypeEnum.Chart, "分时图与日K线图的切换", false, true, true, false)]
        TrendSwitchToCandle = 101,

        /// <summary>
        /// 切换K线周期图
        /// </summary>
        [ProtoEnum(Name = "SwitchKLinePeroid")]
        [HotKeyDescriptor("08+Enter(F8)", KeyTypeEnum.Chart, "切换K线周期图", false, true, true, false)]
        SwitchKLinePeroid = 102,

        /// <summary>
        /// 十字线联动
        /// </summary>
        [ProtoEnum(Name = "CrossLineLinkage")]
        [HotKeyDescriptor("Alt+F8", KeyTypeEnum.Chart, "十字线联动", true, true, true, false)]
        CrossLineLinkage = 103,

        /// <summary>
        /// 合约联动
        /// </summary>
        [ProtoEnum(Name = "SecurityLinkage")]
        [HotKeyDescriptor("Alt+F9", KeyTypeEnum.Chart, "合约联动", true, true, true, false)]
        SecurityLinkage = 104,

        /// <summary>
        /// 周期联动
        /// </summary>
        [ProtoEnum(Name = "PeriodLinkage")]
        [HotKeyDescriptor("Alt+F10", KeyTypeEnum.Chart, "周期联动", true, true, true, false)]
        PeriodLinkage = 105,

        /// <summary>
        /// 时间联动
        /// </summary>
        [ProtoEnum(Name = "TimeLinkage")]
        [HotKeyDescriptor("Alt+F11", KeyTypeEnum.Chart, "时间联动", true, true, true, false)]
        TimeLinkage = 106,

        /// <summary>
        /// 日期范围联动
        /// </summary>
        [ProtoEnum(Name = "TimeRangeLinkage")]
        [HotKeyDescriptor("Alt+F12", KeyTypeEnum.Chart, "日期范围联动", true, true, true, false)]
        TimeRangeLinkage = 107,

        /// <summary>
        /// 表格当前全选
        /// </summary>
        [HotKeyDescriptor("Ctrl+A", KeyTypeEnum.Chart, "表格当前全选", true, true, true, false)]
        SelectAll = 108,
        #endregion

        #region 复盘
        /// <summary>
        /// 复盘播放/暂停
        /// </summary>
        [HotKeyDescriptor("Ctrl+X", KeyTypeEnum.Replay, "播放/暂停", true, true, true, false)]
        ReplayStartOrPause = 109,

        /// <summary>
        /// 复盘快进
        /// </summary>
        [HotKeyDescriptor("Ctrl+M", KeyTypeEnum.Replay, "快进", true, true, true, false)]
        ReplayFastForward = 110,

        /// <summary>
        /// 复盘快退
        /// </summary>
        [HotKeyDescriptor("Ctrl+N", KeyTypeEnum.Replay, "快退", true, true, true, false)]
        ReplayFastBackward = 111,

        /// <summary>
        /// 复盘回到实时
        /// </summary>
        [HotKeyDescriptor("Alt+X", KeyTypeEnum.Replay, "回到实时", true, true, true, false)]
        ReplayRealtime = 112,
        #endregion

        #region 非全局快捷键
        /// <summary>
        /// 键盘精灵Esc功能
        /// </summary>
        [ProtoEnum(Name = "EscExtension")]
        [HotKeyDescriptor("Esc", KeyTypeEnum.UnGlobalKey, "ESC", true, false, true, false)]
        EscExtension = 113,

        /// <summary>
        /// 键盘精灵Back功能
        /// </summary>
        [ProtoEnum(Name = "BackExtension")]
        [HotKeyDescriptor("Back", KeyTypeEnum.UnGlobalKey, "Back", true, false, true, false)]
        BackExtension = 114,

        /// <summary>
        /// 无效的非全局快捷键
        /// </summary>
        [ProtoEnum(Name = "UnGlobalKey")]
        [HotKeyDescriptor("无", KeyTypeEnum.UnGlobalKey, "非全局快捷键", true, false, true, false)]
        UnGlobalKey = 115,
        #endregion

        #region 快速入口
        // The trade entries the quote side sends by name (MsgType.MsgShortCutTradeEntry); no key is
        // bound to them, so they are not global.
        [HotKeyDescriptor("无", KeyTypeEnum.Trade, "快速打开期货下单界面", true, false, true, false)]
        F1 = 116,
        /// <summary>
        /// The members F1 through F12 are plain identifiers. Each descriptor's key text is 无
        /// (none), so none of them is tied to the function key its name suggests. F2 is the option
        /// order-entry counterpart of F1 and takes 117, one above F1's 116.
        /// </summary>
        [HotKeyDescriptor("无", KeyTypeEnum.Trade, "快速打开期权下单界面", true, false, true, false)]
        F2 = 117,
        /// <summary>
        /// F3 (118) and F4 (119) split the label of AccountAndPassword (51, Ctrl+3), account query
        /// plus password change, into two separate quick entries. They hold values of their own, so
        /// any mapping between them and AccountAndPassword must be written out explicitly.
        /// </summary>
        [HotKeyDescriptor("无", KeyTypeEnum.Trade, "快速打开账户密码修改界面", true, false, true, false)]
        F3 = 118,
        /// <summary>
        /// F4 takes 119. Its label covers only the account query half, while F3 covers the password
        /// change half.
        /// </summary>
        [HotKeyDescriptor("无", KeyTypeEnum.Trade, "快速账户查询", true, false, true, false)]
        F4 = 119,
        /// <summary>
        /// F5 (120) carries the same label idea as MaiginMonitoring (52, Ctrl+2), margin
        /// monitoring, for futures. F8 (123) is its option counterpart.
        /// </summary>
        [HotKeyDescriptor("无", KeyTypeEnum.Trade, "快速保证金监控", true, false, true, false)]
        F5 = 120,
        /// <summary>
        /// F6 (121) mirrors BankTransfer (53, Ctrl+1), the bank-futures transfer. F9 (124) is the
        /// option version, just as StockOptionBankTransfer (65) is on the key-bound side.
        /// </summary>
        [HotKeyDescriptor("无", KeyTypeEnum.Trade, "快速银期转账", true, false, true, false)]
        F6 = 121,
        /// <summary>
        /// F7 (122) is the option account query. Its key-bound relative is
        /// StockOptionAccountAndPassword (63, Alt+3), whose label also includes password change.
        /// </summary>
        [HotKeyDescriptor("无", KeyTypeEnum.Trade, "快速期权账户查询", true, false, true, false)]
        F7 = 122,
        /// <summary>
        /// F8 takes 123 and is the option margin-monitoring entry, paired with F5 in the same way
        /// F7 pairs with F4.
        /// </summary>
        [HotKeyDescriptor("无", KeyTypeEnum.Trade, "快速期权保证金监控", true, false, true, false)]
        F8 = 123,
        /// <summary>
        /// The member named F9 has nothing to do with the F9 key. StrategyManagement's descriptor
        /// binds that key, while this member opens the option bank transfer and has value 124.
        /// </summary>
        [HotKeyDescriptor("无", KeyTypeEnum.Trade, "快速期权银期转账", true, false, true, false)]
        F9 = 124,
        /// <summary>
        /// F10 (125) opens option arbitrage order entry. DiyArbitrageTrade (71, key F7) has a
        /// separate value and label, 自定义套利, so the two are different commands.
        /// </summary>
        [HotKeyDescriptor("无", KeyTypeEnum.Trade, "快速打开期权套利下单界面", true, false, true, false)]
        F10 = 125,
        /// <summary>
        /// No member is named F11, so value 126 has no name. Casting 126 to HotkeyEnum gives a
        /// value for which Enum.IsDefined returns false and whose ToString returns "126". F12 (127)
        /// shares its label idea with StrategyManagement (72).
        /// </summary>
        [HotKeyDescriptor("无", KeyTypeEnum.Trade, "快速打开策略管理", true, false, true, false)]
        F12 = 127,
        #endregion
        // keys the stock-option, transfer, settlement and condition windows name; no known values for them (values chosen here)
        [HotKeyDescriptor("无", KeyTypeEnum.UnGlobalKey, "AccountDetailQuery", true, false, true, false)] AccountDetailQuery = 200, [HotKeyDescriptor("无", KeyTypeEnum.UnGlobalKey, "StockOptionAccountBalanceQuery", true, false, true, false)] StockOptionAccountBalanceQuery, [HotKeyDescriptor("无", KeyTypeEnum.UnGlobalKey, "TransferHistory", true, false, true, false)] TransferHistory, [HotKeyDescriptor("无", KeyTypeEnum.UnGlobalKey, "NextTransferPage", true, false, true, false)] NextTransferPage, [HotKeyDescriptor("无", KeyTypeEnum.UnGlobalKey, "PrevTransferPage", true, false, true, false)] PrevTransferPage, [HotKeyDescriptor("无", KeyTypeEnum.UnGlobalKey, "Restart", true, false, true, false)] Restart, [HotKeyDescriptor("无", KeyTypeEnum.UnGlobalKey, "MainContractLock", true, false, true, false)] MainContractLock, [HotKeyDescriptor("无", KeyTypeEnum.UnGlobalKey, "OpenOrder", true, false, true, false)] OpenOrder, [HotKeyDescriptor("无", KeyTypeEnum.UnGlobalKey, "EnableConditionLineHotkey", true, false, true, false)] EnableConditionLineHotkey, [HotKeyDescriptor("无", KeyTypeEnum.UnGlobalKey, "EnableConditionWindowHotkey", true, false, true, false)] EnableConditionWindowHotkey, [HotKeyDescriptor("无", KeyTypeEnum.UnGlobalKey, "EnableStopLossHotkey", true, false, true, false)] EnableStopLossHotkey,
        /// <summary>
        /// The line above holds implicit values 200 through 210, counting up from
        /// AccountDetailQuery. A new member appended to that run would take 211, which
        /// BACK_CANCEL_LIST already holds, and C# accepts the duplicate without complaint. This
        /// member instead continues the low series at 128, directly after F12's 127. Enum.GetValues
        /// returns values sorted by magnitude, so it lists this member before the whole 200 run.
        /// </summary>
        [HotKeyDescriptor("无", KeyTypeEnum.UnGlobalKey, "切换盘口", true, false, true, false)] ChangeSimpleAndDetailMarket = 128, // 切换盘口 (the quote board's five/ten levels)
        // chart commands the chart group sends with no hotkey of their own (Esc and Backspace of GroupReturnBackList, the price-adjust toggle); no known values for them (values chosen here)
        [HotKeyDescriptor("无", KeyTypeEnum.UnGlobalKey, "BACK_CANCEL_LIST", true, false, true, false)] BACK_CANCEL_LIST = 211, [HotKeyDescriptor("无", KeyTypeEnum.UnGlobalKey, "BACK_MAIN", true, false, true, false)] BACK_MAIN, [HotKeyDescriptor("无", KeyTypeEnum.UnGlobalKey, "DFQ_TOGGLE", true, false, true, false)] DFQ_TOGGLE,
        /// <summary>
        /// BACK_CANCEL_LIST is given 211, so BACK_MAIN becomes 212 and DFQ_TOGGLE 213.
        /// SetMainDefaultLots then returns to the low series at 129. Declaration order therefore
        /// alternates between the two series, and the next free value is 154 in the low series and
        /// 214 in the high one.
        /// </summary>
        [HotKeyDescriptor("无", KeyTypeEnum.UnGlobalKey, "SetMainDefaultLots", true, false, true, false)] SetMainDefaultLots = 129, // the order board's default lots of the main contract
        // keys the trade main window and the quote side send by name; no known values for them (values chosen here)
        [HotKeyDescriptor("无", KeyTypeEnum.Trade, "下一个标签页", true, false, true, false)] Next_Tab = 130,
        /// <summary>
        /// Next_Tab (130) and Previous_Tab (131) begin the Trade-category block that runs to
        /// NumberEight. These members keep the second flag false like the UnGlobalKey members above
        /// them, but their category differs.
        /// </summary>
        [HotKeyDescriptor("无", KeyTypeEnum.Trade, "上一个标签页", true, false, true, false)] Previous_Tab = 131,
        /// <summary>
        /// The lot and price adjusters are declared reduce first, so each increase member's value
        /// is its partner's plus one. Here 132 pairs with 133, 134 with 135, and 136 with 137.
        /// </summary>
        [HotKeyDescriptor("无", KeyTypeEnum.Trade, "手数减一", true, false, true, false)] Quantity_Reduce_By_One = 132,
        /// <summary>
        /// Quantity_Increase_By_One is 133, one above its reduce partner. TradeRecover (60,
        /// Ctrl+Shift+R) resets the lot box to the default, whereas this pair moves it by a single
        /// lot.
        /// </summary>
        [HotKeyDescriptor("无", KeyTypeEnum.Trade, "手数加一", true, false, true, false)] Quantity_Increase_By_One = 133,
        /// <summary>
        /// Quantity_Reduce_By_Step (134) moves lots by a step instead of by one. The step size is
        /// not defined in this enum.
        /// </summary>
        [HotKeyDescriptor("无", KeyTypeEnum.Trade, "手数按步长减少", true, false, true, false)] Quantity_Reduce_By_Step = 134,
        /// <summary>
        /// Quantity_Increase_By_Step takes 135. Inserting a member before it would shift it and
        /// every later implicit-style neighbour only if their values were implicit; here every
        /// value is explicit, so insertion changes nothing.
        /// </summary>
        [HotKeyDescriptor("无", KeyTypeEnum.Trade, "手数按步长增加", true, false, true, false)] Quantity_Increase_By_Step = 135,
        /// <summary>
        /// Price_Reduce_By_One (136) moves the price by one tick (一跳), not by one currency unit.
        /// Its partner Price_Increase_By_One is 137.
        /// </summary>
        [HotKeyDescriptor("无", KeyTypeEnum.Trade, "价格减一跳", true, false, true, false)] Price_Reduce_By_One = 136,
        /// <summary>
        /// Price_Increase_By_One, at 137, closes the three reduce/increase pairs.
        /// </summary>
        [HotKeyDescriptor("无", KeyTypeEnum.Trade, "价格加一跳", true, false, true, false)] Price_Increase_By_One = 137,
        /// <summary>
        /// From Flat_Price on, several descriptors pass the member name itself as the label instead
        /// of Chinese text. Anything that shows the third descriptor argument displays the
        /// identifier as written.
        /// </summary>
        [HotKeyDescriptor("无", KeyTypeEnum.Trade, "Flat_Price", true, false, true, false)] Flat_Price = 138,
        /// <summary>
        /// Hot_Level (139) also uses its own name as its label and has no key text other than 无.
        /// </summary>
        [HotKeyDescriptor("无", KeyTypeEnum.Trade, "Hot_Level", true, false, true, false)] Hot_Level = 139,
        /// <summary>
        /// Account_Detail (140) is separate from AccountDetailQuery (200). The two have different
        /// values and categories, Trade here and UnGlobalKey there, so matching them by name does
        /// not work.
        /// </summary>
        [HotKeyDescriptor("无", KeyTypeEnum.Trade, "Account_Detail", true, false, true, false)] Account_Detail = 140,
        /// <summary>
        /// Market_Details (141) is unrelated by value to TransactionDetails (26, F1 key), even
        /// though both names refer to detail views.
        /// </summary>
        [HotKeyDescriptor("无", KeyTypeEnum.Trade, "Market_Details", true, false, true, false)] Market_Details = 141,
        /// <summary>
        /// Market_MasterSummary takes 142 and, like its neighbours, uses the member name as its
        /// label.
        /// </summary>
        [HotKeyDescriptor("无", KeyTypeEnum.Trade, "Market_MasterSummary", true, false, true, false)] Market_MasterSummary = 142,
        /// <summary>
        /// Market_Ranking (143) is in the Trade category, while the key-bound ranking members
        /// HSARanking through SZAFutureRanking (31 to 36) are in Quote.
        /// </summary>
        [HotKeyDescriptor("无", KeyTypeEnum.Trade, "Market_Ranking", true, false, true, false)] Market_Ranking = 143,
        /// <summary>
        /// The member named Home (144) is not the Home key. SwitchKLineAssistantTarget's descriptor
        /// binds that key.
        /// </summary>
        [HotKeyDescriptor("无", KeyTypeEnum.Trade, "Home", true, false, true, false)] Home = 144,
        /// <summary>
        /// Market_Overview takes 145, the last of the Market_ members, which run from 141 to 145
        /// with Home in between.
        /// </summary>
        [HotKeyDescriptor("无", KeyTypeEnum.Trade, "Market_Overview", true, false, true, false)] Market_Overview = 145,
        /// <summary>
        /// MouseOrderCloseWindow (146) is named after MouseOrder (50, Ctrl+U, 旋风下单) but has a
        /// separate value, so the two cannot be converted into each other by arithmetic.
        /// </summary>
        [HotKeyDescriptor("无", KeyTypeEnum.Trade, "MouseOrderCloseWindow", true, false, true, false)] MouseOrderCloseWindow = 146,
        /// <summary>
        /// NumberOne is 147, not 1, so a digit cannot be recovered by casting these members to int.
        /// For NumberOne through NumberFour the digit equals the value minus 146.
        /// </summary>
        [HotKeyDescriptor("无", KeyTypeEnum.Trade, "NumberOne", true, false, true, false)] NumberOne = 147,
        /// <summary>
        /// NumberTwo is 148, which is 146 plus 2, following the offset noted above.
        /// </summary>
        [HotKeyDescriptor("无", KeyTypeEnum.Trade, "NumberTwo", true, false, true, false)] NumberTwo = 148,
        /// <summary>
        /// NumberThree is 149, which is 146 plus 3.
        /// </summary>
        [HotKeyDescriptor("无", KeyTypeEnum.Trade, "NumberThree", true, false, true, false)] NumberThree = 149,
        /// <summary>
        /// NumberFour is 150, which is 146 plus 4, the last member for which that offset holds.
        /// </summary>
        [HotKeyDescriptor("无", KeyTypeEnum.Trade, "NumberFour", true, false, true, false)] NumberFour = 150,
        /// <summary>
        /// The run has no NumberFive, so NumberSix takes 151 right after NumberFour's 150. The
        /// offset of 146 gives 152 here and fails from this member on.
        /// </summary>
        [HotKeyDescriptor("无", KeyTypeEnum.Trade, "NumberSix", true, false, true, false)] NumberSix = 151,
        /// <summary>
        /// NumberSeven is 152, one above NumberSix. The value minus 145 gives the digit for
        /// NumberSix through NumberEight.
        /// </summary>
        [HotKeyDescriptor("无", KeyTypeEnum.Trade, "NumberSeven", true, false, true, false)] NumberSeven = 152,
        /// <summary>
        /// NumberEight (153) is the largest value in the low series. A new member at the end with
        /// an explicit value would take 154 to stay clear of both series.
        /// </summary>
        [HotKeyDescriptor("无", KeyTypeEnum.Trade, "NumberEight", true, false, true, false)] NumberEight = 153,
    }
}
