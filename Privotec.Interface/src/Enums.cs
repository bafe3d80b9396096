/*
 * Shared enumerations for chart grouping, K-line drawing styles, line styles, price sources,
 * hotkey categories, hotkeys, mouse-order configuration and wheel gestures. HotkeyEnum is the
 * largest part. Each of its members carries a HotKeyDescriptor attribute holding key text, a
 * KeyTypeEnum category, description text and four boolean flags, so the category and default key
 * travel with the value itself. System.ComponentModel supplies the DescriptionAttribute placed on
 * WheelOperation. Most enums rely on implicit numbering from zero, while KeyTypeEnum, HotkeyEnum
 * and WheelOperation spell every value out.
 */
using Privotec.Interface.PaintGridInterface;
using System.ComponentModel;

namespace Privotec.Interface
{
	/// <summary>
	/// Members take implicit values from 0, so Defualt is both the first member and what
	/// default(ChartGroupBusType) yields. Reordering or inserting members changes every later
	/// value.
	/// </summary>
	public enum ChartGroupBusType
	{
		Defualt,
		QuotationChartGroup,
		DiyPageGroup,
		MultiStockPage,
		MultiPeriod,
		SmallChartGroup,
		HistoryTrend
	}

	/// <summary>
	/// Implicit values from 0 apply here: NormalKLine is 0 and the default, and TowerLine is 7.
	/// Inserting a member before the end shifts every later value.
	/// </summary>
	public enum KLineType
	{
		NormalKLine,
		AverageKLine,
		SolidKLine,		// 实心
		AmericanLine,
		BaseLineMap,	// 基础线图
		LinearMap,		// 填充线图
		AreaMap,		// 面积图
		TowerLine,		// 砖型线
	}

	/// <summary>
	/// Three styles numbered 0 to 2 by position, with Normal as the default value.
	/// </summary>
	public enum LinearType
	{
		Normal,			//普通线型
		Marked,			//标注线型
		Trapezoid,		//梯形线型
	}

	/// <summary>
	/// Positions fix the values: ClosePrice is 0 and the default, and HeghestLowsetCloseOpenBy4 is
	/// 7.
	/// </summary>
	public enum KLineSourcePrice
	{
		ClosePrice,//收盘价
		AverageClosePrice,//平均收盘价
		HighestPrice,//最高价
		LowestPrice,//最低价
		OpenPrice,//开盘价
		HeghestLowsetBy2,//最高价+最低价/2
		HeghestLowsetCloseBy3,//最高价+最低价+收盘价/3
		HeghestLowsetCloseOpenBy4,//最高价+最低价+收盘价+开盘价/4
	}

	/// <summary>
	/// 快捷键类型枚举
	/// </summary>
	public enum KeyTypeEnum
	{
		/// <summary>
		/// Values are explicit, running 0 through 7. HotkeyEnum's descriptors name one of these as
		/// their second argument to place each hotkey in a category.
		/// </summary>
		Common = 0,/// 通用快捷键
		Quote = 1,///  行情快捷键
		Trade = 2,///  交易快捷键
		DrawLine = 3,/// 画线快捷键
		Chart = 4,  /// 图表
		UnGlobalKey=5,/// 拓展快捷键
		/// <summary>
		/// Distinct from DrawLine (3) even though the names differ only in letter case, because C#
		/// names are case-sensitive. The drawing hotkeys below are tagged DrawLine, value 3, not
		/// this one.
		/// </summary>
		Drawline=6,/// 画线
		Replay=7,///  回放
	}

	/// <summary>
	/// 快捷键枚举
	/// </summary>
	public enum HotkeyEnum
	{
		/// <summary>
		/// Explicit values run from 0 to 114 with no gap or repeat. C# accepts a repeated value
		/// silently and would make two names compare equal, so a new entry needs an unused number.
		/// Entries marked by plain keys or mouse actions, such as Esc, wheel, double-click, arrows,
		/// Insert, Delete and paging, carry flags false/true, true, true, true, unlike the modifier
		/// chords, which end in false.
		/// </summary>
		[HotKeyDescriptor("Esc(Backspace)", KeyTypeEnum.Common, "返回上个页面", false, true, true, true)]
		GroupReturnBackList = 0,

		/// <summary>
		/// This entry and ScalingKLine are the only ones whose third flag is false. Their key texts
		/// are the same strings that WheelOperation's Description attributes carry.
		/// </summary>
		[HotKeyDescriptor("Ctrl+鼠标滚轮", KeyTypeEnum.Common, "分时页面下切换合约", true, true, false, true)]
		TrendChangeSecurity = 1,

		[HotKeyDescriptor("鼠标滚轮", KeyTypeEnum.Common, "缩放K线", true, true, false, true)]
		ScalingKLine = 2,

		/// <summary>
		/// From here on, most entries share the flag pattern true, true, true, false. The
		/// exceptions are the plain-key and mouse entries, the numeric-code entries (first flag
		/// false) and the three UnGlobalKey entries (second flag false).
		/// </summary>
		[HotKeyDescriptor("Alt+Z", KeyTypeEnum.Common, "快速隐藏", true, true, true, false)]
		BossKey = 3,  // 老板键

		[HotKeyDescriptor("Ctrl+L", KeyTypeEnum.Common, "盘口显隐", true, true, true, false)]
		PkPositionVisible = 4,  // 盘口显隐

		[HotKeyDescriptor("Ctrl+W", KeyTypeEnum.Common, "全屏展示", true, true, true, false)]
		FullScreenDisplay = 5,

		[HotKeyDescriptor("Alt+W", KeyTypeEnum.Common, "打开/关闭键盘精灵", false, true, true, true)]
		KeyboardWizard = 6,   //键盘精灵

		/// <summary>
		/// The key text 无 means none. It appears here and on ScreenShotShare, ShowPositionAnalysis,
		/// the three stop-line entries and UnGlobalKey, all listed without a key combination.
		/// </summary>
		[HotKeyDescriptor("无", KeyTypeEnum.Common, "打开/关闭测量工具", true, true, true, false)]
		MeasurementTool = 7,     //测量工具

		[HotKeyDescriptor("无", KeyTypeEnum.Common, "截图", true, true, true, false)]
		ScreenShotShare = 8,      //截图

		[HotKeyDescriptor("无", KeyTypeEnum.Common, "调出持仓分析页面", true, true, true, false)]
		ShowPositionAnalysis = 9,   //调出持仓分析页面

		[HotKeyDescriptor("Ctrl+R", KeyTypeEnum.Common, "查看所属板块", true, true, true, false)]
		BelongBlock = 10, //查看所属板块

		[HotKeyDescriptor("Alt+Q", KeyTypeEnum.Common, "便签", true, true, true, false)]
		SecurityNote = 11,//便签

		[HotKeyDescriptor("Ctrl+Q", KeyTypeEnum.Common, "前复权", true, true, true, false)]
		FrountFuQuan = 12,//前复权

		[HotKeyDescriptor("Ctrl+B", KeyTypeEnum.Common, "后复权", true, true, true, false)]
		BackFuQuan = 13,//后复权

		[HotKeyDescriptor("Ctrl+F", KeyTypeEnum.Common, "浮窗隐藏", true, true, true, false)]
		FloatWindowShow = 14,//浮窗隐藏显示

		/// <summary>
		/// Numeric-code key texts such as 06+Enter pair a typed code with Enter and name an F-key
		/// alternative in parentheses. Every entry of this form has its first flag false.
		/// </summary>
		[HotKeyDescriptor("06+Enter(F6)", KeyTypeEnum.Common, "返回自选列表页面", false, true, true, false)]
		ReturnBackToFavouritePage = 15,//返回自己选择列表页面

		[HotKeyDescriptor("Insert", KeyTypeEnum.Common, "加入自选", false, true, true, true)]
		InsertFavouritePage = 16,//加入自选

		[HotKeyDescriptor("Delete", KeyTypeEnum.Common, "删除自选", false, true, true, true)]
		DeleteFavouritePage = 17,//删除自选

		[HotKeyDescriptor("鼠标双击", KeyTypeEnum.Common, "K线查看历史分时", false, true, true, true)]
		HistoryKLine = 18,///K线查看历史分时

		/// <summary>
		/// The four arrow entries are numbered consecutively from 19 to 22 and share the plain-key
		/// pattern false, true, true, true.
		/// </summary>
		[HotKeyDescriptor("↓", KeyTypeEnum.Common, "在K线页面缩小K线", false, true, true, true)]
		MoveDown = 19,//向下移动
		[HotKeyDescriptor("↑", KeyTypeEnum.Common, "在K线页面放大K线", false, true, true, true)]
		MoveUp = 20,//向上移动
		[HotKeyDescriptor("→", KeyTypeEnum.Common, "向右移动列", false, true, true, true)]
		MoveRight = 21,//向右移动
		[HotKeyDescriptor("←", KeyTypeEnum.Common, "向左移动列", false, true, true, true)]
		MoveLeft = 22,//向左移动

		[HotKeyDescriptor("Alt+F4", KeyTypeEnum.Common, "关闭软件", false, true, true, true)]
		CloseClient = 23,//关闭软件
		[HotKeyDescriptor("PageUp", KeyTypeEnum.Common, "列表向上翻页", false, true, true, true)]
		PageUp = 24,//上翻页
		[HotKeyDescriptor("PageDown", KeyTypeEnum.Common, "列表向下翻页", false, true, true, true)]
		PageDown = 25,//下翻页

		#region 行情
		/// <summary>
		/// Every Quote entry, 26 through 47, uses flags false, true, true, false and a typed code
		/// followed by Enter.
		/// </summary>
		[HotKeyDescriptor("01+Enter(F1)", KeyTypeEnum.Quote, "成交明细", false, true, true, false)]
		TransactionDetails = 26,//成交明细

		[HotKeyDescriptor("02+Enter(F2)", KeyTypeEnum.Quote, "价量分布", false, true, true, false)]
		PriceDistribution = 27,//价量分布

		[HotKeyDescriptor("03+Enter(F3)", KeyTypeEnum.Quote, "上证领先", false, true, true, false)]
		ShangZhengIndex = 28,//上证领先

		[HotKeyDescriptor("04+Enter(F4)", KeyTypeEnum.Quote, "深证领先", false, true, true, false)]
		ShenZhengIndex = 29,//深证领先

		[HotKeyDescriptor("10+Enter(F10)", KeyTypeEnum.Quote, "分时页面F10合约资料", false, true, true, false)]
		SecurityInfoF10 = 30,//F10合约资料

		[HotKeyDescriptor("60+Enter", KeyTypeEnum.Quote, "沪深A股涨幅排名", false, true, true, false)]
		HSARanking = 31, //沪深A股涨幅排名

		[HotKeyDescriptor("61+Enter", KeyTypeEnum.Quote, "上海A股涨幅排名", false, true, true, false)]
		SHARanking = 32,//上海A股涨幅排名

		[HotKeyDescriptor("63+Enter", KeyTypeEnum.Quote, "深圳A股涨幅排名", false, true, true, false)]
		SZARanking = 33,//深圳A股涨幅排名

		[HotKeyDescriptor("80+Enter", KeyTypeEnum.Quote, "沪深A股/期货综合排名", false, true, true, false)]
		HSAFutureRanking = 34,//沪深A股/期货综合排名

		[HotKeyDescriptor("81+Enter", KeyTypeEnum.Quote, "上海A股综合排名", false, true, true, false)]
		SHAFutureRanking = 35,//上海A股综合排名

		[HotKeyDescriptor("83+Enter", KeyTypeEnum.Quote, "深圳A股综合排名", false, true, true, false)]
		SZAFutureRanking = 36,//深圳A股综合排名

		[HotKeyDescriptor("94+Enter", KeyTypeEnum.Quote, "沪深板块", false, true, true, false)]
		HSPlate = 37,//沪深板块
		#endregion


		#region 分时K线图调整
		/// <summary>
		/// Period entries name a mnemonic plus a numeric code, for example M5 or 32 for five-minute
		/// bars. YearKline lists only the mnemonic.
		/// </summary>
		[HotKeyDescriptor("M1(31)+Enter", KeyTypeEnum.Quote, "1分钟K线", false, true, true, false)]
		M1Kline = 38,//1分钟k线

		[HotKeyDescriptor("M5(32)+Enter", KeyTypeEnum.Quote, "5分钟K线", false, true, true, false)]
		M5Kline = 39,//5分钟k线

		[HotKeyDescriptor("M15(33)+Enter", KeyTypeEnum.Quote, "15分钟K线", false, true, true, false)]
		M15Kline = 40,//15分钟k线

		[HotKeyDescriptor("M30(34)+Enter", KeyTypeEnum.Quote, "30分钟K线", false, true, true, false)]
		M30Kline = 41,//30分钟k线

		[HotKeyDescriptor("M60(35)+Enter", KeyTypeEnum.Quote, "60分钟K线", false, true, true, false)]
		M60Kline = 42,//60分钟k线

		[HotKeyDescriptor("Day(36)+Enter", KeyTypeEnum.Quote, "日K线", false, true, true, false)]
		DayKline = 43,//日K线

		[HotKeyDescriptor("Week(37)+Enter", KeyTypeEnum.Quote, "周线", false, true, true, false)]
		WeekKline = 44,//周线

		[HotKeyDescriptor("Month(38)+Enter", KeyTypeEnum.Quote, "月线", false, true, true, false)]
		MonthKline = 45,//月线

		[HotKeyDescriptor("Seas(39)+Enter", KeyTypeEnum.Quote, "季线", false, true, true, false)]
		SeasKline = 46,//季线

		[HotKeyDescriptor("Year+Enter", KeyTypeEnum.Quote, "年线", false, true, true, false)]
		YearKline = 47,//年线
		#endregion


		#region 交易快捷键
		/// <summary>
		/// Trade entries 48 through 72 all use flags true, true, true, false. Ctrl plus a digit
		/// opens the futures account tools and Alt plus the same digit opens their stock-option
		/// counterparts: 1 for bank transfer, 2 for margin monitoring and 3 for account query.
		/// </summary>
		[HotKeyDescriptor("Ctrl+`", KeyTypeEnum.Trade, "下单工具条显隐", true, true, true, false)]
		TradeToolBarVisible = 48,//下单工具条显隐

		[HotKeyDescriptor("Ctrl+J", KeyTypeEnum.Trade, "键盘下单", true, true, true, false)]
		KeyBoardOrder = 49,//键盘下单

		[HotKeyDescriptor("Ctrl+U", KeyTypeEnum.Trade, "旋风下单", true, true, true, false)]
		MouseOrder = 50,//鼠键下单

		[HotKeyDescriptor("Ctrl+3", KeyTypeEnum.Trade, "账户查询与密码修改", true, true, true, false)]
		AccountAndPassword = 51,//账户查询与密码修改

		[HotKeyDescriptor("Ctrl+2", KeyTypeEnum.Trade, "保证金监控中心", true, true, true, false)]
		MaiginMonitoring = 52, //保证金监控中心

		[HotKeyDescriptor("Ctrl+1", KeyTypeEnum.Trade, "银期转账", true, true, true, false)]
		BankTransfer = 53,//银期转账

		[HotKeyDescriptor("Ctrl+Shift+A", KeyTypeEnum.Trade, "交易模块嵌入", true, true, true, false)]
		TradeEmbedded = 54,//交易模块嵌入

		[HotKeyDescriptor("Ctrl+Shift+B", KeyTypeEnum.Trade, "交易模块布局", true, true, true, false)]
		TradeLayout = 55,//交易模块布局

		[HotKeyDescriptor("Ctrl+Shift+C", KeyTypeEnum.Trade, "交易模块刷新", true, true, true, false)]
		TradeRefresh = 56,//交易模块刷新

		[HotKeyDescriptor("Ctrl+Shift+D", KeyTypeEnum.Trade, "交易模块设置", true, true, true, false)]
		TradeSetting = 57,//交易模块设置

		[HotKeyDescriptor("Ctrl+Shift+E", KeyTypeEnum.Trade, "交易模块盘口切换", true, true, true, false)]
		TradeSwitch = 58,//交易模块切换

		[HotKeyDescriptor("Ctrl+Shift+F", KeyTypeEnum.Trade, "锁定交易品种输入框", true, true, true, false)]
		TradeLockTextBox = 59,//锁定交易品种输入框

		[HotKeyDescriptor("Ctrl+Shift+R", KeyTypeEnum.Trade, "交易手数输入框恢复默认手数", true, true, true, false)]
		TradeRecover = 60,//交易手数恢复默认手数

		/// <summary>
		/// 空格 is the space key, and the next entry adds Alt to reach the stock-option trade window.
		/// </summary>
		[HotKeyDescriptor("空格", KeyTypeEnum.Trade, "交易主页面显隐", true, true, true, false)]
		TradeMainWindowVisible = 61,//交易主页面显隐

		[HotKeyDescriptor("Alt+空格", KeyTypeEnum.Trade, "股票期权交易主页面显隐", true, true, true, false)]
		StockOptionTradeMainWindowVisible = 62,//期权交易主页面显隐

		[HotKeyDescriptor("Alt+3", KeyTypeEnum.Trade, "股票期权账户查询与密码修改", true, true, true, false)]
		StockOptionAccountAndPassword = 63,//期权账户查询与密码修改

		[HotKeyDescriptor("Alt+2", KeyTypeEnum.Trade, "股票期权保证金监控中心", true, true, true, false)]
		StockOptionMaiginMonitoring = 64,//期权保证金监控中心

		[HotKeyDescriptor("Alt+1", KeyTypeEnum.Trade, "股票期权银期转账", true, true, true, false)]
		StockOptionBankTransfer = 65,//期权银期转账

		[HotKeyDescriptor("Alt+0", KeyTypeEnum.Trade, "关闭股票期权交易", true, true, true, false)]
        StockOptionCloseTradeMainWindow = 66,//期权关闭交易

		[HotKeyDescriptor("Ctrl+E", KeyTypeEnum.Trade, "关闭交易", true, true, true, false)]
        CloseTradeMainWindow = 67,//关闭交易


		[HotKeyDescriptor("Alt+F2", KeyTypeEnum.Trade, "条件单", true, true, true, false)]
		TradeCondition = 68,//条件单

		[HotKeyDescriptor("Alt+F1", KeyTypeEnum.Trade, "画线下单", true, true, true, false)]
		TradeDrawLine = 69,//画线下单

		[HotKeyDescriptor("Alt+F3", KeyTypeEnum.Trade, "止损开仓", true, true, true, false)]
		TradeStopLoss = 70,//止损开仓

		[HotKeyDescriptor("F7", KeyTypeEnum.Trade, "自定义套利交易下单", true, true, true, false)]
		DiyArbitrageTrade = 71,//自定义套利 交易下单

		[HotKeyDescriptor("F9", KeyTypeEnum.Trade, "策略管理", true, true, true, false)]
		StrategyManagement = 72,//策略管理

		#endregion

		#region 画线快捷键
		/// <summary>
		/// The twelve drawing entries, 73 to 84, are tagged DrawLine (3) and use flags true, true,
		/// true, false. The first three have no default key.
		/// </summary>
		[HotKeyDescriptor("无", KeyTypeEnum.DrawLine, "止盈止损线删除", true, true, true, false)]
		DeleteStopLine = 73,//止盈止损线删除

		[HotKeyDescriptor("无", KeyTypeEnum.DrawLine, "止盈止损线修改", true, true, true, false)]
		MotifyStopLine = 74,//止盈止损线修改

		[HotKeyDescriptor("无", KeyTypeEnum.DrawLine, "止盈止损线锁定/解锁", true, true, true, false)]
		LockStopLine = 75,//止盈止损线锁定/解锁

		[HotKeyDescriptor("F12", KeyTypeEnum.DrawLine, "调出画线面板", true, true, true, false)]
		OpenDrawLineTool = 76,//调出画线面板

		[HotKeyDescriptor("Ctrl+F12", KeyTypeEnum.DrawLine, "画线预警", true, true, true, false)]
		DrawLineWarning = 77,//画线预警

		[HotKeyDescriptor("Ctrl+Z", KeyTypeEnum.DrawLine, "撤销上一步", true, true, true, false)]
		DrawlineUndo = 78,//撤销上一步

		[HotKeyDescriptor("Ctrl+C", KeyTypeEnum.DrawLine, "复制画线", true, true, true, false)]
		DrawlineCopy = 79,//复制画线

		[HotKeyDescriptor("Ctrl+Y", KeyTypeEnum.DrawLine, "隐藏画线", true, true, true, false)]
		DrawlineHide = 80,//隐藏画线

		[HotKeyDescriptor("Ctrl+T", KeyTypeEnum.DrawLine, "删除画线", true, true, true, false)]
		DrawlineDelete = 81,//删除画线

		[HotKeyDescriptor("Ctrl+G", KeyTypeEnum.DrawLine, "锁定/解锁画线", true, true, true, false)]
		DrawlineLock = 82,//锁定/解锁画线

		[HotKeyDescriptor("Ctrl+S", KeyTypeEnum.DrawLine, "调出画线属性", true, true, true, false)]
		DrawlineShowProperty = 83,//画线属性

		[HotKeyDescriptor("Ctrl+O", KeyTypeEnum.DrawLine, "打开/关闭连续画线", true, true, true, false)]
		DrawlineContinue = 84,//连续画线
		#endregion

		#region K线图区快捷键
		/// <summary>
		/// Entries 85 to 107 are tagged Chart. All but TrendSwitchToCandle and SwitchKLinePeroid,
		/// the two numeric-code entries, use flags true, true, true, false.
		/// </summary>
		[HotKeyDescriptor("Ctrl+F8", KeyTypeEnum.Chart, "K线反向周期切换", true, true, true, false)]
		KLineReverseSwitch = 85, //K线反向周期切换

		[HotKeyDescriptor("Tab", KeyTypeEnum.Chart, "均线显隐", true, true, true, false)]
		ChangeMAShow = 86,//均线显隐

		/// <summary>
		/// The key digit does not always match the grid size. Ctrl+4 and Ctrl+9 do, but the
		/// sixteen-stock grid uses Ctrl+6 and the twenty-five-stock grid uses Ctrl+5.
		/// </summary>
		[HotKeyDescriptor("Ctrl+4", KeyTypeEnum.Chart, "四股分时同列", true, true, true, false)]
		GroupMultipleOf4 = 87,//4股分时

		[HotKeyDescriptor("Ctrl+9", KeyTypeEnum.Chart, "九股分时同列", true, true, true, false)]
		GroupMultipleOf9 = 88,//9股分时

		[HotKeyDescriptor("Ctrl+6", KeyTypeEnum.Chart, "十六股分时同列", true, true, true, false)]
		GroupMultipleOf16 = 89,//16股分时

		[HotKeyDescriptor("Ctrl+5", KeyTypeEnum.Chart, "二十五股分时同列", true, true, true, false)]
		GroupMultipleOf25 = 90,//25股分时

		[HotKeyDescriptor("Alt+D", KeyTypeEnum.Chart, "多周期图", true, true, true, false)]
		ShowMutilPeriod = 91,//显示多周期图

		[HotKeyDescriptor("Alt+R", KeyTypeEnum.Chart, "隐藏主图指标", true, true, true, false)]
		HideMainTarget = 92, //隐藏主图指标

		/// <summary>
		/// Forward and reverse indicator switching come in pairs: Home and End for sub-chart
		/// indicators, and Ctrl+= and Ctrl+- for main-chart ones.
		/// </summary>
		[HotKeyDescriptor("Home", KeyTypeEnum.Chart, "切换K线副图指标", true, true, true, false)]
		SwitchKLineAssistantTarget = 93,//切换K线副图指标

		[HotKeyDescriptor("End", KeyTypeEnum.Chart, "反向切换K线副图指标", true, true, true, false)]
		ReverseSwitchKLineAssistantTarget = 94,//反向切换K线副图指标

		[HotKeyDescriptor("Alt+E", KeyTypeEnum.Chart, "隐藏副图指标", true, true, true, false)]
		HideAssistantTarget = 95,//隐藏副图指标

		[HotKeyDescriptor("Alt+P", KeyTypeEnum.Chart, "品种叠加", true, true, true, false)]
		SecuritiesOfSuperposition = 96,//品种叠加

		[HotKeyDescriptor("Ctrl+=", KeyTypeEnum.Chart, "切换K线主图指标", true, true, true, false)]
		SwitchKLineMainTarget = 97,//切换K线主图指标

		[HotKeyDescriptor("Ctrl+-", KeyTypeEnum.Chart, "反向切换K线主图指标", true, true, true, false)]
		ReverseSwitchKLineMainTarget = 98,//反向切换K线主图指标

		[HotKeyDescriptor("Ctrl+Alt+F", KeyTypeEnum.Chart, "K线坐标翻转", true, true, true, false)]
		AxisOverTurn = 99,//K线坐标翻转

		[HotKeyDescriptor("Ctrl+Alt+Z", KeyTypeEnum.Chart, "分时坐标切换", true, true, true, false)]
		TrendAxisType = 100,//分时坐标切换

		[HotKeyDescriptor("05+Enter(F5)", KeyTypeEnum.Chart, "分时图与日K线图的切换", false, true, true, false)]
		TrendSwitchToCandle = 101,//分时图与日K线图的切换

		[HotKeyDescriptor("08+Enter(F8)", KeyTypeEnum.Chart, "切换K线周期图", false, true, true, false)]
		SwitchKLinePeroid = 102,//切换K线周期图

		/// <summary>
		/// Alt+F8 through Alt+F12 are five consecutive linkage toggles, values 103 to 107.
		/// </summary>
		[HotKeyDescriptor("Alt+F8", KeyTypeEnum.Chart, "十字线联动", true, true, true, false)]
		CrossLineLinkage = 103,//十字线联动

		[HotKeyDescriptor("Alt+F9", KeyTypeEnum.Chart, "合约联动", true, true, true, false)]
		SecurityLinkage =104,//合约联动

		[HotKeyDescriptor("Alt+F10", KeyTypeEnum.Chart, "周期联动", true, true, true, false)]
		PeriodLinkage = 105,//周期联动

		[HotKeyDescriptor("Alt+F11", KeyTypeEnum.Chart, "时间联动", true, true, true, false)]
		TimeLinkage = 106,//时间联动

		[HotKeyDescriptor("Alt+F12", KeyTypeEnum.Chart, "日期范围联动", true, true, true, false)]
		TimeRangeLinkage = 107,//日期范围联动
		#endregion

		#region 回放行情快捷键
		/// <summary>
		/// The four replay entries, 108 to 111, are the only ones tagged Replay.
		/// </summary>
		[HotKeyDescriptor("Ctrl+X", KeyTypeEnum.Replay, "播放/暂停", true, true, true, false)]
		ReplayStartOrPause = 108,//播放/暂停

		[HotKeyDescriptor("Ctrl+M", KeyTypeEnum.Replay, "快进", true, true, true, false)]
		ReplayFastForward = 109,//快进

		[HotKeyDescriptor("Ctrl+N", KeyTypeEnum.Replay, "快退", true, true, true, false)]
		ReplayFastBackward = 110,//快退

		[HotKeyDescriptor("Alt+X", KeyTypeEnum.Replay, "回到实时", true, true, true, false)]
		ReplayRealtime = 111,//回到实时
		#endregion 

		/// <summary>
		/// The last three entries are the only ones tagged UnGlobalKey and the only ones with their
		/// second flag false. Their description texts are plain labels rather than action
		/// descriptions.
		/// </summary>
		[HotKeyDescriptor("Esc", KeyTypeEnum.UnGlobalKey, "ESC",true,false,true,false)]
		EscExtension = 112,

		[HotKeyDescriptor("Back", KeyTypeEnum.UnGlobalKey, "Back", true, false, true, false)]
		BackExtension = 113,

		[HotKeyDescriptor("无", KeyTypeEnum.UnGlobalKey, "非全局快捷键", true, false, true, false)]
		UnGlobalKey = 114,//非全局快捷键

	}

	/// <summary>
	/// Implicit values from 0: SkipChange is 0 and the default, and DefalutLots is 3.
	/// </summary>
	public enum MouseOrderConfigType
	{
		SkipChange,
		ColumnChange,
		DataChange,
		DefalutLots
	}

	/// <summary>
	/// Values are explicit, 0 and 1. Each Description text matches the key text of a hotkey,
	/// ScalingKLine for Wheel and TrendChangeSecurity for CtrlWheel.
	/// </summary>
	public enum WheelOperation
	{
		[Description("鼠标滚轮")]
		Wheel = 0,
		[Description("Ctrl+鼠标滚轮")]
		CtrlWheel = 1
	}
}
