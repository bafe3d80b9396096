/*
 * Holds chart display settings for K-line and trend views as plain get/set properties, plus small
 * classes of int constants that name the codes stored in several int settings. Nested setting
 * objects are built in property initializers, so each new ChartShowConfig gets its own instances
 * and no two configs share one. ProfitAndStop has no initializer and starts null. Colours and
 * fonts are key strings such as Brush.Gray8, and chart and price-source kinds are enum names
 * stored as strings. The line-style classes repeat one shape with no common base, and
 * ChartLinkage.GetLinkRange is the only method with branching logic.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Flight.Base
{
    /// <summary>
    /// K线设置内容
    /// </summary>
    public class ChartShowConfig
    {
        /// <summary>
        /// 闪动最新价 
        /// </summary>
        public bool TrendLatestPriceFlashingStatus { get; set; }

        /// <summary>
        /// 趋势图：盈亏线开关状态
        /// </summary>
        public ProfitAndStop ProfitAndStop { get; set; }

        /// <summary>
        /// 涨跌模式设置
        /// </summary>
        public int RiseAndFallMode { get; set; }

        /// <summary>
        /// 显示涨跌停 坐标 True为开  False为关
        /// </summary>
        public bool PriceLimitCoordinatesStatus { get; set; }

        /// <summary>
        /// 集合竞价
        /// </summary>
        public int CallAuction { get; set; }

        /// <summary>
        /// 坐标切换
        /// </summary>
        public int CoordinateSwitch { get; set; }

        /// <summary>
        /// 坐标翻转
        /// </summary>
        public bool CoordinateFlipStatus { get; set; }

        /// <summary>
        /// K线模式:0-自动；1-调整图形；2-自由移动
        /// </summary>
        public int KLineMode { get; set; }

        /// <summary>
        /// Backing field with no initializer, so a new config starts with this flag false.
        /// </summary>
        private bool _kLineAxisOverTurn;
        /// <summary>
        /// K线纵坐标开启翻转
        /// </summary>
        public bool KLineAxisOverTurn
        {
            get { return _kLineAxisOverTurn; }
            set
            {
                // The write happens only when the value differs. The setter has no other effect
                // and raises no notification, so the outcome is the same as a plain assignment.
                if (_kLineAxisOverTurn != value)
                {
                    _kLineAxisOverTurn = value;
                }
            }
        }

        /// <summary>
        /// Starts at 0, which equals TrendAxisType.CommonType among the constants further down.
        /// </summary>
        private int _trendAxisType;
        /// <summary>
        /// 趋势坐标
        /// </summary>
        public int TrendAxisType
        {
            get { return _trendAxisType; }
            set
            {
                // Same equality guard as KLineAxisOverTurn, and again nothing else runs after the
                // write.
                if (_trendAxisType != value)
                {
                    _trendAxisType = value;
                }
            }
        }

        /// <summary>
        /// Starts at 0, equal to KLinePositionSetting.BothSides. Inside this class the simple name
        /// KLinePositionSetting binds to this int property, so the constants class of the same name
        /// has to be reached through its namespace here.
        /// </summary>
        private int _kLinePositionSetting;
        /// <summary>
        /// 纵坐标位置
        /// </summary>
        public int KLinePositionSetting
        {
            get { return _kLinePositionSetting; }
            set
            {
                // Guarded write matching the two properties above; reading back always returns the
                // last value assigned.
                if (_kLinePositionSetting != value)
                {
                    _kLinePositionSetting = value;
                }
            }
        }

        /// <summary>
        /// k线水印是否可见
        /// </summary>
        public bool KLineWaterMarkVisible { get; set; }

        /// <summary>
        /// 是否显示分时成交量买卖点
        /// </summary>
        public bool IsTrendBSMarkEnabled { get; set; }

        /// <summary>
        /// 指标面板开关
        /// </summary>
        private bool _isShowIndicatorPanel = true;
        /// <summary>
        /// The backing field is initialised to true, so the indicator panel is on in a new config
        /// even though bool would otherwise default to false.
        /// </summary>
        public bool IsShowIndicatorPanel
        {
            get { return _isShowIndicatorPanel; }
            set { _isShowIndicatorPanel = value; }
        }

        /// <summary>
        /// 绘图跨周期修正
        /// </summary>
        public bool DrawLineFixCrossPeriod { get; set; }

        /// <summary>
        /// 进入绘图操作时 自动打开聊群
        /// </summary>
        public bool OpenCommunityWhenEnterDrawline { get; set; }


        /// <summary>
        /// 定位所有K线周期
        /// </summary>
        public bool IsLocateAllCandleTime { get; set; }

        /// <summary>
        /// 显示K线周期带
        /// </summary>
        public bool IsShowCandleTimeBelt { get; set; }

        /// <summary>
        /// 显示鼠标左键控制十字光标显示隐藏
        /// </summary>
        public bool? MouseLeftControlCrosshairsShowOrHide { get; set; } = true;

        /// <summary>
        /// 开盘价标识开关
        /// </summary>
        public bool OpeningStatus { get; set; } = true;
        /// <summary>
        /// 十字光标
        /// </summary>
        public Crosshairs Crosshairs { get; set; } = new Crosshairs()
        {
            CrosshairsStatus = true,
            BrushKey = "Brush.Gray8",
            LineThickness = 1,
            Opacity = 1,
            LineType = 1
        };

        /// <summary>
        ///最新标价
        /// </summary>
        public LatestMarkedPrice LatestMarkedPrice { get; set; } = new LatestMarkedPrice()
        {
            LatestMarkedPriceStatus = true,
            LatestMarkedPriceStyle = 0,
            BrushKey = "Brush.Gray10",
            LineThickness = 1,
            Opacity = 1,
            LineType = 0
        };

        /// <summary>
        /// 收盘价标识
        /// </summary>
        public CloseingPrice CloseingPrice { get; set; } = new CloseingPrice()
        {
            CloseingPriceStatus = false,
            BrushKey = "Brush.Gold9",
            LineThickness = 1,
            Opacity = 1,
            LineType = 0
        };

        /// <summary>
        /// 阶段性高低点
        /// </summary>
        public bool MarHighAndLowStatus { get; set; } = true;

        /// <summary>
        /// 趋势图：趋势线
        /// </summary>
        public TrendLine TrendLine { get; set; } = new TrendLine()
        {
            TrendLineStatus = true,
            BrushKey = "Brush.Blue7",
            LineThickness = 1,
            Opacity = 0.25,
        };

        /// <summary>
        /// 涨停线
        /// </summary>
        public PriceRiseLimit PriceRiseLimit { get; set; } = new PriceRiseLimit()
        {
            PriceRiseLimitStatus = true,
            BrushKey = "Brush.Red5",
            LineThickness = 1,
            Opacity = 1,
            LineType = 0
        };

        /// <summary>
        /// 跌停线
        /// </summary>
        public PriceDropLimit PriceDropLimit { get; set; } = new PriceDropLimit()
        {
            PriceDropLimitStatus = true,
            BrushKey = "Brush.Green6",
            LineThickness = 1,
            Opacity = 1,
            LineType = 0
        };

        /// <summary>
        /// 比较点
        /// </summary>
        public WaveHighLowPoint WaveHighLow { get; set; } = new WaveHighLowPoint()
        {
            WavePercent = .15
        };

        /// <summary>
        /// 主力月合约换月标识
        /// </summary>
        public bool SwapMonthMark { get; set; } = true;

        /// <summary>
        /// 倒计时
        /// </summary>
        public CountDownSetting CountDown { get; set; } = new CountDownSetting()
        {
            CountDownStyle = 2,
            CountDownStatus = true,
            BrushKey = "Brush.Orange4"
        };

        /// <summary>
        /// 分时均线
        /// </summary>
        public bool TimeAverageStatus { get; set; } = true;



        /// <summary>
        /// 趋势图：最新价线条类
        /// </summary>
        public TrendLatestPriceLineSetting TrendLatestPriceLineSetting { get; set; } = new TrendLatestPriceLineSetting()
        {
            TrendPriceLineStatus = false,
            BrushKey = "Brush.Cyan5",
            LineThickness = 1,
            Opacity = 1,
            LineType = 1
        };

        /// <summary>
        /// 十字光标下方显示浮窗
        /// </summary>
        public CrossFloat CrossFloat { get; set; } = new CrossFloat()
        {
            CrossFloatStatus = true,
        };

        /// <summary>
        /// K线间隔风格
        /// </summary>
        public KLineGap KLineGap { get; set; } = new KLineGap()
        {
            KLineGapStatus = false,
            KLineGapStyle = 0
        };

        /// <summary>
        /// K线类型
        /// </summary>
        public string KLineTypeName { get; set; } = KLineType.NormalKLine.ToString();

        /// <summary>
        /// 扳手光标单线（买开）
        /// </summary>
        public HanfingSingleLine HanfingSingleLine { get; set; } = new HanfingSingleLine()
        {
            HanfingSingleLineStatus = true,
            BrushKey = "Brush.Red6",
            LineThickness = 1,
            Opacity = 1,
            LineType = 1
        };

        /// <summary>
        /// 扳手光标单线（卖开）
        /// </summary>
        public HanfingSingleLine HanfingSingleLineSellShort { get; set; } = new HanfingSingleLine()
        {
            HanfingSingleLineStatus = true,
            BrushKey = "Brush.Green6",
            LineThickness = 1,
            Opacity = 1,
            LineType = 1
        };

        /// <summary>
        /// 扳手光标单线（平仓）
        /// </summary>
        public HanfingSingleLine HanfingSingleLineCloseOut { get; set; } = new HanfingSingleLine()
        {
            HanfingSingleLineStatus = true,
            BrushKey = "Brush.Blue7",
            LineThickness = 1,
            Opacity = 1,
            LineType = 1
        };

        /// <summary>
        /// 委托线
        /// </summary>
        public OrderPriceLine OrderPriceLine { get; set; } = new OrderPriceLine()
        {
            OrderLineStatus = true,
            BrushKey = "Brush.Blue7",
            LineThickness = 1,
            Opacity = 1,
            LineType = 1
        };

        /// <summary>
        /// 成本价线
        /// </summary>
        public CostLine CostLine { get; set; } = new CostLine()
        {
            CostLineStatus = true,
            BrushKey = "Brush.Blue7",
            LineThickness = 1,
            Opacity = 1,
            LineType = 1
        };

        /// <summary>
        /// 止盈线
        /// </summary>
        public StopProfit StopProfit { get; set; }= new StopProfit()
        {
            StopProfitStatus = true,
            BrushKey = "Brush.Red6",
            LineThickness = 1,
            Opacity = 1,
            LineType = 1
        };

        /// <summary>
        /// 止损线
        /// </summary>
        public StopLoss StopLoss { get; set; } = new StopLoss()
        {
            StopLossStatus = true,
            BrushKey = "Brush.Green6",
            LineThickness = 1,
            Opacity = 1,
            LineType = 1
        };

        /// <summary>
        /// 买开线
        /// </summary>
        public ConditionSheet ConditionSheet { get; set; } = new ConditionSheet()
        {
            ConditionSheetStatus = true,
            BrushKey = "Brush.Red6",
            LineThickness = 1,
            Opacity = 1,
            LineType = 1
        };

        /// <summary>
        /// 卖开线
        /// </summary>
        public ConditionSheet ConditionSheetSellShort { get; set; } = new ConditionSheet()
        {
            ConditionSheetStatus = true,
            BrushKey = "Brush.Green6",
            LineThickness = 1,
            Opacity = 1,
            LineType = 1
        };

        /// <summary>
        /// 平仓线
        /// </summary>
        public ConditionSheet ConditionSheetCloseOut { get; set; } = new ConditionSheet()
        {
            ConditionSheetStatus = true,
            BrushKey = "Brush.Blue7",
            LineThickness = 1,
            Opacity = 1,
            LineType = 1
        };

        /// <summary>
        /// 反手线
        /// </summary>
        public ConditionSheet ConditionSheetReverse { get; set; } = new ConditionSheet()
        {
            ConditionSheetStatus = true,
            BrushKey = "Brush.Blue7",
            LineThickness = 1,
            Opacity = 1,
            LineType = 1
        };

        /// <summary>
        /// 纵坐标设置
        /// </summary>
        public VerticalAxisCoordinates VerticalAxisCoordinates { get; set; } = new VerticalAxisCoordinates()
        {
            BrushKey = "Brush.Gray10",
            FontKey = "FontSize.Normal"
        };

        /// <summary>
        /// 横坐标设置
        /// </summary>
        public HorizontalAxisCoordinates HorizontalAxisCoordinates { get; set; } = new HorizontalAxisCoordinates()
        {
            BrushKey = "Brush.Gray10",
            FontKey = "FontSize.Normal"
        };

        /// <summary>
        /// K线参数
        /// </summary>
        public KLineParameter KLineParameter { get; set; } = new KLineParameter();
        /// <summary>
        /// 显示预警线
        /// </summary>
        public bool ShowWarningLine { get; set; } = true;

        /// <summary>
        /// 最新价标签
        /// </summary>
        public LatestPriceLabelSetting LatestPriceLabelSetting { get; set; } = new LatestPriceLabelSetting()
        {
            LatestPriceLabelStatus = false,
            BrushKey = "Brush.Cyan5",
            SizeStyle = 2
        };

        /// <summary>
        /// 买卖标签
        /// </summary>
        public BuySellLabelSetting BuySellLabelSetting { get; set; } = new BuySellLabelSetting()
        {
            BuySellLabelStatus = false,
            BuyBrushKey = "Brush.Red5",
            SellBrushKey = "Brush.Green4",
            SizeStyle = 2
        };

        /// <summary>
        /// 多周期时间记忆
        /// </summary>
        public bool MultipleTrendMemory { get; set; } = true;

        /// <summary>
        /// 分时底部时间标记
        /// </summary>
        public bool MultipleTrendTimeMark { get; set; } = true;

        /// <summary>
        /// 记忆K线时 记忆手动缩放末根点位置
        /// </summary>
        public bool KLineZoomIndexMemory { get; set; } = true;

        /// <summary>
        /// k线副坐标翻转
        /// </summary>
        public bool KLineDeputyAxisOverTurn { get; set; } = true;

        /// <summary>
        /// K线副图分割线
        /// </summary>
        public bool KLineSeparatorVisible { get; set; } = true;

        /// <summary>
        /// k线水平线撑满
        /// </summary>
        public bool KLineHorSplitter { get; set; } = true;

        /// <summary>
        /// K线左坐标线显示
        /// </summary>
        public KLineLeftAxisShow KLineLeftAxisShow { get; set; } = new KLineLeftAxisShow()
        {
            RealLeftAxisShow = 0,
            PercentageLeftAxisShow = 1,
            LogarithmLeftAxisShow = 0
        };

        /// <summary>
        /// K线右坐标线显示
        /// </summary>
        public KLineRightAxisShow KLineRightAxisShow { get; set; } = new KLineRightAxisShow()
        {
            RealRightAxisShow = 0,
            PercentageRightAxisShow = 1,
            LogarithmRightAxisShow = 0
        };


        /// <summary>
        /// Seven period-level ranges follow. Each is created checked, with only a PeriodLevel label
        /// set and an empty CrossPeriodList that nothing in this class fills.
        /// </summary>
        public CrossPeriodRange SecondLevelPeriods { get; set; } = new CrossPeriodRange()
        {
            IsChecked = true,
            PeriodLevel = "秒级"
        };

        /// <summary>
        /// Minute-level range. Like every range here it starts checked, so all levels are enabled
        /// in a fresh config.
        /// </summary>
        public CrossPeriodRange MinuteLevelPeriods { get; set; } = new CrossPeriodRange()
        {
            IsChecked = true,
            PeriodLevel = "分级"
        };

        /// <summary>
        /// PeriodLevel is a plain string, so any code that picks a range by its label must use
        /// exactly the text set in these initializers.
        /// </summary>
        public CrossPeriodRange DayLevelPeriods { get; set; } = new CrossPeriodRange()
        {
            IsChecked = true,
            PeriodLevel = "日级"
        };

        /// <summary>
        /// Week-level range, created separately so unchecking it leaves the other ranges unchanged.
        /// </summary>
        public CrossPeriodRange WeekLevelPeriods { get; set; } = new CrossPeriodRange()
        {
            IsChecked = true,
            PeriodLevel = "周级"
        };

        /// <summary>
        /// Month-level range. Its list instance belongs to this range alone, because each
        /// CrossPeriodRange creates its own list.
        /// </summary>
        public CrossPeriodRange MonthLevelPeriods { get; set; } = new CrossPeriodRange()
        {
            IsChecked = true,
            PeriodLevel = "月级"
        };

        /// <summary>
        /// Season range with the same defaults as the others: checked, labelled, list empty.
        /// </summary>
        public CrossPeriodRange SeasonLevelPeriods { get; set; } = new CrossPeriodRange()
        {
            IsChecked = true,
            PeriodLevel = "季线"
        };

        /// <summary>
        /// Year-level range, the last of the seven. Adding a level means adding another property
        /// like these, since there is no collection of ranges.
        /// </summary>
        public CrossPeriodRange YearLevelPeriods { get; set; } = new CrossPeriodRange()
        {
            IsChecked = true,
            PeriodLevel = "年级"
        };

        /// <summary>
        /// 是否可以绘制diy周期
        /// </summary>
        public bool DrawLineDiyCrossPeriod { get; set; } = true;

        /// <summary>
        /// 是否可以绘制大周期线在小周期
        /// </summary>
        public bool DrawLineCrossToSmallPeriod { get; set; } = true;

        /// <summary>
        /// 是否可以绘制小周期线在大周期
        /// </summary>
        public bool DrawLineCrossToBigPeriod { get; set; } = true;

        /// <summary>
        /// K线的BS标记开关，key为K线、指标线的Key，value是否展示该线的BS标记（主要分钟级别使用）
        /// </summary>
        public Dictionary<string, bool> CandleBSMarkSwitchs { get; set; } = new Dictionary<string, bool>();

        /// <summary>
        /// 联动设置
        /// </summary>
        public ChartLinkage ChartLinkage { get; set; } = new ChartLinkage();
    }

    /// <summary>
    /// 阶段性高低点
    /// </summary>
    public class WaveHighLowPoint
    {
        /// <summary>
        /// 阶段性高低点 
        /// </summary>
        public bool IsShowWareHighAndLow { get; set; } = true;

        /// <summary>
        /// 比较比例
        /// </summary>
        public double WavePercent { get; set; }
    }

    /// <summary>
    /// K线坐标刻度左侧实数坐标显示状态
    /// </summary>
    public class KLineLeftAxisShow
    {
        /// <summary>
        /// K线刻度左侧实数坐标显示状态
        /// </summary>
        public int RealLeftAxisShow { get; set; }

        /// <summary>
        /// K线刻度左侧百分数坐标显示状态
        /// </summary>
        public int PercentageLeftAxisShow { get; set; }

        /// <summary>
        /// K线刻度左侧对数坐标显示状态
        /// </summary>
        public int LogarithmLeftAxisShow { get; set; }
    }

    /// <summary>
    /// K线坐标刻度右侧实数坐标显示状态
    /// </summary>
    public class KLineRightAxisShow
    {
        /// <summary>
        /// K线刻度右侧实数坐标显示状态
        /// </summary>
        public int RealRightAxisShow { get; set; }

        /// <summary>
        /// K线刻度右侧百分数坐标显示状态
        /// </summary>
        public int PercentageRightAxisShow { get; set; }

        /// <summary>
        /// K线刻度右侧对数坐标显示状态
        /// </summary>
        public int LogarithmRightAxisShow { get; set; }
    }

    /// <summary>
    /// 十字相下方显示浮窗
    /// </summary>
    public class CrossFloat
    {
        /// <summary>
        /// 十字相下方显示浮窗 
        /// </summary>
        private bool _crossFloatStatus;
        /// <summary>
        /// Plain backing-field property with no check or side effect. A bare CrossFloat starts
        /// false, while ChartShowConfig sets it true in its initializer.
        /// </summary>
        public bool CrossFloatStatus
        {
            get { return _crossFloatStatus; }
            set
            {
                _crossFloatStatus = value;
            }
        }

        /// <summary>
        /// 浮窗样式：0-默认；1-浮窗
        /// </summary>
        public int CrossFloatStyle { get; set; }

        /// <summary>
        /// 浮窗不透明度
        /// </summary>
        public double FloatOpacoty { get; set; } = 1;

        /// <summary>
        /// 浮窗背景色
        /// </summary>
        public string FloatBrush { get; set; } = "Brush.F1";

        /// <summary>
        /// 浮窗宽度
        /// </summary>
        public int FloatWidth { get; set; }
    }

    /// <summary>
    /// K线间隔风格
    /// </summary>
    public class KLineGap
    {
        /// <summary>
        /// K线间隔风格状态
        /// </summary>
        public bool KLineGapStatus { get; set; }

        /// <summary>
        /// K线间隔模式
        /// </summary>
        public int KLineGapStyle { get; set; }
    }

    /// <summary>
    /// 十字相开关
    /// </summary>
    public class Crosshairs
    {
        /// <summary>
        /// 十字光标开关
        /// </summary>
        public bool CrosshairsStatus { get; set; }

        /// <summary>
        /// 画刷类型  默认灰色
        /// </summary>
        public string BrushKey { get; set; }

        /// <summary>
        /// 线条粗细  1--4
        /// </summary>
        public int LineThickness { get; set; }

        /// <summary>
        /// 线条透明度
        /// </summary>
        public double Opacity { get; set; }

        /// <summary>
        /// 线条类型  0-实线   1-虚线1    2-虚线2
        /// </summary>
        public int LineType { get; set; }
    }

    /// <summary>
    /// 最新标价
    /// </summary>

    public class LatestMarkedPrice
    {
        /// <summary>
        /// 最新标价开关
        /// </summary>
        public bool LatestMarkedPriceStatus { get; set; }

        /// <summary>
        /// 最新标价模式
        /// </summary>
        public int LatestMarkedPriceStyle { get; set; }

        /// <summary>
        /// 画刷类型
        /// </summary>
        public string BrushKey { get; set; }

        /// <summary>
        /// 线条粗细  1--4
        /// </summary>
        public int LineThickness { get; set; }

        /// <summary>
        /// 线条透明度
        /// </summary>
        public double Opacity { get; set; }

        /// <summary>
        /// 线条类型
        /// </summary>
        public int LineType { get; set; }
    }

    /// <summary>
    /// 收盘价标识
    /// </summary>
    public class CloseingPrice
    {
        /// <summary>
        /// 收盘价标识开关
        /// </summary>
        public bool CloseingPriceStatus { get; set; }

        /// <summary>
        /// 画刷类型
        /// </summary>
        public string BrushKey { get; set; }

        /// <summary>
        /// 线条粗细  1--4
        /// </summary>
        public int LineThickness { get; set; }

        /// <summary>
        /// 线条透明度
        /// </summary>
        public double Opacity { get; set; }

        /// <summary>
        /// 线条类型
        /// </summary>
        public int LineType { get; set; }
    }

    /// <summary>
    /// 涨停价
    /// </summary>
    public class PriceRiseLimit
    {
        /// <summary>
        /// 涨停价开关
        /// </summary>
        public bool PriceRiseLimitStatus { get; set; }

        /// <summary>
        /// 画刷类型
        /// </summary>
        public string BrushKey { get; set; }

        /// <summary>
        /// 线条粗细  1--4
        /// </summary>
        public int LineThickness { get; set; }

        /// <summary>
        /// 线条透明度
        /// </summary>
        public double Opacity { get; set; }

        /// <summary>
        /// 线条类型
        /// </summary>
        public int LineType { get; set; }
    }

    /// <summary>
    /// 最新价线
    /// </summary>
    public class TrendLatestPriceLineSetting
    {
        /// <summary>
        /// 最新价线的开关
        /// </summary>
        public bool TrendPriceLineStatus { get; set; }

        /// <summary>
        /// 画刷类型
        /// </summary>
        public string BrushKey { get; set; }

        /// <summary>
        /// 线条粗细  1--4
        /// </summary>
        public int LineThickness { get; set; }

        /// <summary>
        /// 线条透明度
        /// </summary>
        public double Opacity { get; set; }

        /// <summary>
        /// 线条类型
        /// </summary>
        public int LineType { get; set; }
    }

    /// <summary>
    /// 跌停价标识
    /// </summary>
    public class PriceDropLimit
    {
        /// <summary>
        /// 跌停价标识开关
        /// </summary>
        public bool PriceDropLimitStatus { get; set; }

        /// <summary>
        /// 画刷类型
        /// </summary>
        public string BrushKey { get; set; }

        /// <summary>
        /// 线条粗细粗细  1--4
        /// </summary>
        public int LineThickness { get; set; }

        /// <summary>
        /// 线条透明度透明度
        /// </summary>
        public double Opacity { get; set; }

        /// <summary>
        /// 线条类型线条类型
        /// </summary>
        public int LineType { get; set; }
    }

    /// <summary>
    /// 趋势图：趋势线
    /// </summary>
    public class TrendLine
    {
        /// <summary>
        /// 趋势线开关
        /// </summary>
        public bool TrendLineStatus { get; set; }

        /// <summary>
        /// 画刷类型
        /// </summary>
        public string BrushKey { get; set; }

        /// <summary>
        /// 趋势线粗细
        /// </summary>
        public int LineThickness { get; set; }

        /// <summary>
        /// 趋势线线条透明度
        /// </summary>
        public double Opacity { get; set; }
    }

    /// <summary>
    /// 扳手光标单线
    /// </summary>
    public class HanfingSingleLine
    {
        /// <summary>
        /// 扳手光标单线开关
        /// </summary>
        public bool HanfingSingleLineStatus { get; set; }

        /// <summary>
        /// 画刷类型
        /// </summary>
        public string BrushKey { get; set; }

        /// <summary>
        /// 线条粗细  1--4
        /// </summary>
        public int LineThickness { get; set; }

        /// <summary>
        /// 线条透明度
        /// </summary>
        public double Opacity { get; set; }

        /// <summary>
        /// 线条类型
        /// </summary>
        public int LineType { get; set; }
    }

    /// <summary>
    /// 委托价单线
    /// </summary>
    public class OrderPriceLine
    {
        /// <summary>
        /// 委托价单线开关
        /// </summary>
        public bool OrderLineStatus { get; set; }

        /// <summary>
        /// 画刷类型
        /// </summary>
        public string BrushKey { get; set; }

        /// <summary>
        /// 线条粗细  1--4
        /// </summary>
        public int LineThickness { get; set; }

        /// <summary>
        /// 线条透明度
        /// </summary>
        public double Opacity { get; set; }

        /// <summary>
        /// 线条类型
        /// </summary>
        public int LineType { get; set; }
    }

    /// <summary>
    /// 成本价线
    /// </summary>
    public class CostLine
    {
        /// <summary>
        /// 成本价线开关
        /// </summary>
        public bool CostLineStatus { get; set; }

        /// <summary>
        /// 画刷类型
        /// </summary>
        public string BrushKey { get; set; }

        /// <summary>
        /// 线条粗细  1--4
        /// </summary>
        public int LineThickness { get; set; }

        /// <summary>
        /// 线条透明度
        /// </summary>
        public double Opacity { get; set; }

        /// <summary>
        /// 线条类型
        /// </summary>
        public int LineType { get; set; }
    }

    /// <summary>
    /// 倒计时
    /// </summary>
    public class CountDownSetting
    {
        /// <summary>
        /// 倒计时开关状态
        /// </summary>
        public bool CountDownStatus { get; set; }

        /// <summary>
        /// 画刷类型
        /// </summary>
        public string BrushKey { get; set; }

        /// <summary>
        /// 倒计时风格，0-秒，1-分，2-分秒
        /// </summary>
        public int CountDownStyle { get; set; }
    }

    /// <summary>
    /// 盈亏预警阈值线
    /// </summary>
    public class ProfitAndStop
    {
        /// <summary>
        /// 盈亏预警阈值线开关状态
        /// </summary>
        public bool ProfitAndStopStatus { get; set; }

        /// <summary>
        /// 画刷类型
        /// </summary>
        public string BrushKey { get; set; }

        /// <summary>
        /// 划刷粗细
        /// </summary>
        public int LineThickness { get; set; }

        /// <summary>
        /// 划刷透明度
        /// </summary>
        public double Opacity { get; set; }

        /// <summary>
        /// 划刷线型
        /// </summary>
        public int LineType { get; set; }
    }

    /// <summary>
    /// 止盈线
    /// </summary>
    public class StopProfit
    {
        /// <summary>
        /// 止盈线开关
        /// </summary>
        public bool StopProfitStatus { get; set; }

        /// <summary>
        /// 画刷类型
        /// </summary>
        public string BrushKey { get; set; }

        /// <summary>
        /// 线条粗细  1--4
        /// </summary>
        public int LineThickness { get; set; }

        /// <summary>
        /// 线条透明度
        /// </summary>
        public double Opacity { get; set; }

        /// <summary>
        /// 线条类型
        /// </summary>
        public int LineType { get; set; }
    }

    /// <summary>
    /// 止损线
    /// </summary>
    public class StopLoss
    {
        /// <summary>
        /// 止损线开关
        /// </summary>
        public bool StopLossStatus { get; set; }

        /// <summary>
        /// 画刷类型
        /// </summary>
        public string BrushKey { get; set; }

        /// <summary>
        /// 线条粗细粗细  1--4
        /// </summary>
        public int LineThickness { get; set; }

        /// <summary>
        /// 线条透明度透明度
        /// </summary>
        public double Opacity { get; set; }

        /// <summary>
        /// 线条类型线条类型
        /// </summary>
        public int LineType { get; set; }
    }

    /// <summary>
    /// 条件单线
    /// </summary>
    public class ConditionSheet
    {
        /// <summary>
        /// 条件单线开关
        /// </summary>
        public bool ConditionSheetStatus { get; set; }

        /// <summary>
        /// 画刷类型
        /// </summary>
        public string BrushKey { get; set; }

        /// <summary>
        /// 线条粗细  1--4
        /// </summary>
        public int LineThickness { get; set; }

        /// <summary>
        /// 线条透明度
        /// </summary>
        public double Opacity { get; set; }

        /// <summary>
        /// 线条类型
        /// </summary>
        public int LineType { get; set; }
    }

    /// <summary>
    /// 横坐标设置
    /// </summary>
    public class HorizontalAxisCoordinates
    {
        /// <summary>
        /// 画刷类型
        /// </summary>
        public string BrushKey { get; set; }

        /// <summary>
        /// 字体大小样式
        /// </summary>
        public string FontKey { get; set; }
    }

    /// <summary>
    /// 纵坐标设置
    /// </summary>
    public class VerticalAxisCoordinates
    {
        /// <summary>
        /// 画刷类型
        /// </summary>
        public string BrushKey { get; set; }

        /// <summary>
        /// 字体大小样式
        /// </summary>
        public string FontKey { get; set; }
    }

    /// <summary>
    /// 最新价标签
    /// </summary>
    public class LatestPriceLabelSetting
    {
        /// <summary>
        /// 开关状态
        /// </summary>
        public bool LatestPriceLabelStatus { get; set; }

        /// <summary>
        /// 画刷类型
        /// </summary>
        public string BrushKey { get; set; }

        /// <summary>
        /// 大小类型
        /// </summary>
        public int SizeStyle { get; set; }
    }

    /// <summary>
    /// 买卖标签
    /// </summary>
    public class BuySellLabelSetting
    {
        /// <summary>
        /// 开关状态
        /// </summary>
        public bool BuySellLabelStatus { get; set; }

        /// <summary>
        /// 买方画刷类型
        /// </summary>
        public string BuyBrushKey { get; set; }

        /// <summary>
        /// 卖方画刷类型
        /// </summary>
        public string SellBrushKey { get; set; }

        /// <summary>
        /// 大小类型
        /// </summary>
        public int SizeStyle { get; set; }
    }

    /// <summary>
    /// 线条粗细
    /// </summary>
    public class DrawLineTricknessType
    {
        /// <summary>
        /// 线条粗细
        /// </summary>
        public const int Trickness1 = 0;
        /// <summary>
        /// Zero-based codes: Trickness1 is 0, rising by one to Trickness4 at 3.
        /// </summary>
        public const int Trickness2 = 1;
        public const int Trickness3 = 2;
        public const int Trickness4 = 3;
    }

    /// <summary>
    /// 线条类型
    /// </summary>
    public class DrawLineType
    {
        /// <summary>
        /// 线条类型
        /// </summary>
        public const int SolidLine = 0;
        /// <summary>
        /// Same numbering as the LineType comments on the line-setting classes. Most line defaults
        /// in ChartShowConfig use 1; the latest marked price, closing price and price-limit lines
        /// use 0.
        /// </summary>
        public const int DottedLine1 = 1;
        public const int DottedLine2 = 2;
    }

    /// <summary>
    /// 十字光标下方显示窗口
    /// </summary>
    public class CrossFloatType
    {
        /// <summary>
        ///  十字光标下方显示窗口
        /// </summary>
        public const int Default = 0;
        /// <summary>
        /// Matches the 0/1 codes on CrossFloat.CrossFloatStyle, whose unassigned default 0 is
        /// Default.
        /// </summary>
        public const int Float = 1;
    }

    /// <summary>
    /// Two integer codes, 0 and 1. LatestMarkedPrice is created with LatestMarkedPriceStyle 0, the
    /// RightCornerMarker value.
    /// </summary>
    public class LastTagType
    {
        /// <summary>
        /// 最新标价
        /// </summary>
        public const int RightCornerMarker = 0;
        public const int LevelLine = 1;
    }

    /// <summary>
    /// Three size codes from 0 to 2. Both LatestPriceLabelSetting and BuySellLabelSetting start
    /// with SizeStyle 2, the Big value.
    /// </summary>
    public class LabelSizeType
    {
        public const int Small = 0;
        public const int Middle = 1;
        public const int Big = 2;
    }

    /// <summary>
    /// Five gap codes from 0 to 4. KLineGap starts with KLineGapStyle 0, which is Gap1, and with
    /// KLineGapStatus false.
    /// </summary>
    public class KLineGapType
    {
        public const int Gap1 = 0;
        public const int Gap2 = 1;
        public const int Gap3 = 2;
        public const int Gap4 = 3;
        public const int Gap5 = 4;
    }

    /// <summary>
    /// Three codes from 0 to 2. The RiseAndFallMode property has no initializer, so a new config
    /// holds 0, the SettlementPrice value.
    /// </summary>
    public class RiseAndFallModeType
    {
        public const int SettlementPrice = 0;
        public const int ClosingPrice = 1;
        public const int OpenPrice = 2;
    }

    /// <summary>
    /// CallAuction likewise has no initializer and starts at 0, which here is HdieBeforeShow.
    /// </summary>
    public class CallAuctionType
    {
        public const int HdieBeforeShow = 0;
        public const int AlwaysShow = 1;
        public const int AlwaysHide = 2;
    }

    /// <summary>
    /// Codes from 0 to 2. CoordinateSwitch starts at 0, the CommonCoordinate value.
    /// </summary>
    public class CoordinateSwitchType
    {
        public const int CommonCoordinate = 0;
        public const int PercentageCoordinate = 1;
        public const int LogarithmicCoordinate = 2;
    }

    /// <summary>
    /// KLineMode has no initializer, so a new config reads 0, Auto.
    /// </summary>
    public class KLineModeType
    {
        public const int Auto = 0;
        public const int AdjustChart = 1;
        public const int FreeMove = 2;
    }

    /// <summary>
    /// Declared out of value order: FontTypeDefault is 0, FontType1 is 1 and FontType4 is 2, so the
    /// digit in a name is not the stored number.
    /// </summary>
    public class FontType
    {
        /// <summary>
        /// K线界面的横纵坐标、十字相刻度标识文字字体大小类型：默认：FontType_Default，字号1：FontType_1，字体4：FontType_4
        /// </summary>
        public const int FontType1 = 1;
        public const int FontTypeDefault = 0;
        public const int FontType4 = 2;
    }

    /// <summary>
    /// Shares its name with the int property in ChartShowConfig, where the simple name binds to the
    /// property, so these constants need their namespace there. That property starts at 0,
    /// CommonType.
    /// </summary>
    public class TrendAxisType
    {
        public const int CommonType = 0;
        public const int LimitType = 1;
        public const int HoldAllType = 2;
    }

    /// <summary>
    /// Four side codes from 0 to 3. The matching property in ChartShowConfig starts at BothSides.
    /// </summary>
    public class KLinePositionSetting
    {
        public const int BothSides = 0;
        public const int LeftSides = 1;
        public const int RightSides = 2;
        public const int NoneSides = 3;
    }

    /// <summary>
    /// Two codes: 0 for plain numbers and 1 for percentage.
    /// </summary>
    public class AxisShow
    {
        public const int ShowNum = 0;
        public const int ShowPercentage = 1;
    }

    /// <summary>
    /// Reverse order: SingleShow is 1 and DoubleShow is 0, so an int left at its default reads as
    /// DoubleShow.
    /// </summary>
    public class FloatWindowWidthSetting
    {
        public const int SingleShow = 1;
        public const int DoubleShow = 0;
    }

    /// <summary>
    /// One selectable price source, made of display text, an integer ID and a string value. Nothing
    /// in this file creates or reads it.
    /// </summary>
    public class SourcePriceItem
    {
        /// <summary>
        /// 数据源显示文本名字
        /// </summary>
        public string DisplayText { get; set; }

        /// <summary>
        /// 值编码
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 值
        /// </summary>
        public string SourcePriceValue { get; set; }
    }

    /// <summary>
    /// K线参数
    /// </summary>
    public class KLineParameter
    {
        /// <summary>
        /// 常规K线
        /// </summary>
        public NormalKLine NormalKLine { get; set; } = new NormalKLine()
        {
            BodyFallBrush = "Brush.Green6",
            BorderRisePen = "Brush.Red6",
            BorderFallPen = "Brush.Green6",
            LineRisePen = "Brush.Red6",
            LineFallPen = "Brush.Green6"
        };

        /// <summary>
        /// 均价K线
        /// </summary>
        public AverageKLine AverageKLine { get; set; } = new AverageKLine()
        {
            BodyRiseBrush = "Brush.Red6",
            BodyFallBrush = "Brush.Green6",
            BorderRisePen = "Brush.Red6",
            BorderFallPen = "Brush.Green6",
            LineRisePen = "Brush.Red6",
            LineFallPen = "Brush.Green6"
        };

        /// <summary>
        /// 空心K线
        /// </summary>
        public SolidKLine SolidKLine { get; set; } = new SolidKLine()
        {
            BodyRiseBrush = "Brush.Red6",
            BodyFallBrush = "Brush.Green6",
            BorderRisePen = "Brush.Red6",
            BorderFallPen = "Brush.Green6",
            LineRisePen = "Brush.Red6",
            LineFallPen = "Brush.Green6"
        };

        /// <summary>
        /// 美国线
        /// </summary>
        public AmericanLine AmericanLine { get; set; } = new AmericanLine()
        {
            RisePen = "Brush.Red6",
            FallPen = "Brush.Green6",
            AutoLineWidth = true
        };

        /// <summary>
        /// 区域图
        /// </summary>
        public AreaMap AreaMap { get; set; } = new AreaMap()
        {
            SourcePrice = KLineSourcePrice.ClosePrice.ToString(),
            LinePen = "Brush.Blue6",
            AreaFillColor = "Brush.Blue6",
            LineThickness = 1
        };

        /// <summary>
        /// 基线图
        /// </summary>
        public BaseLineMap BaseLineMap { get; set; }= new BaseLineMap()
        {
            SourcePrice = KLineSourcePrice.ClosePrice.ToString(),
            BaselineTopLinePen = "Brush.Green6",
            BaselineBottomLinePen = "Brush.Red6",
            BaselineTopFillColor = "Brush.Green6",
            BaselineBottomFillColor = "Brush.Red6",
            BaselinePosition = 0.5,
            BaselinePen = "Brush.Gray8",
            BaselineStyle = 1,
            TopLineThickness = 1,
            BottomLineThickness = 1
        };

        /// <summary>
        /// 线性图
        /// </summary>
        public LinearMap LinearMap { get; set; }= new LinearMap()
        {
            SourcePrice = KLineSourcePrice.ClosePrice.ToString(),
            LinePen = "Brush.Blue6",
            LinearType = LinearType.Normal.ToString(),
            LineThickness = 1
        };

        /// <summary>
        /// 塔型线
        /// </summary>
        public TowerKLine TowerKLine { get; set; } = new TowerKLine()
        {
            BodyFallBrush = "Brush.Green6",
            BorderRisePen = "Brush.Red6",
            BorderFallPen = "Brush.Green6"
        };
    }

    /// <summary>
    /// 美国线
    /// </summary>
    public class AmericanLine
    {
        /// <summary>
        /// Stored as a brush key string like the BrushKey properties elsewhere. KLineParameter sets
        /// this to Brush.Green6.
        /// </summary>
        public string FallPen { get; set; }

        /// <summary>
        /// KLineParameter sets this rising pen to Brush.Red6, the same red used for rising candles
        /// in the other K-line classes.
        /// </summary>
        public string RisePen { get; set; }

        /// <summary>
        /// 是否自动在 5 至 12 之间缩放线条宽度
        /// </summary>
        public bool AutoLineWidth { get; set; }
    }

    /// <summary>
    /// 区域图
    /// </summary>
    public class AreaMap
    {
        /// <summary>
        /// An enum name string, set from KLineSourcePrice.ClosePrice.ToString(). Any code turning
        /// it back into the enum depends on that member name staying the same.
        /// </summary>
        public string SourcePrice { get; set; }

        public string LinePen { get; set; }

        public string AreaFillColor { get; set; }

        /// <summary>
        /// An int, set to 1 by KLineParameter.
        /// </summary>
        public int LineThickness { get; set; }
    }

    /// <summary>
    /// 基线图
    /// </summary>
    public class BaseLineMap
    {
        /// <summary>
        /// Also an enum name string that starts as ClosePrice.
        /// </summary>
        public string SourcePrice { get; set; }
        /// <summary>
        /// Top and bottom each have their own pen and fill key. The defaults put Green6 on top and
        /// Red6 at the bottom, the reverse of the rise/fall colours used by the candle classes.
        /// </summary>
        public string BaselineTopLinePen { get; set; }
        public string BaselineBottomLinePen { get; set; }
        public string BaselineTopFillColor { get; set; }
        public string BaselineBottomFillColor { get; set; }

        /// <summary>
        /// A double set to 0.5 in KLineParameter. Nothing here limits its range.
        /// </summary>
        public double BaselinePosition { get; set; }
        public string BaselinePen { get; set; }
        /// <summary>
        /// An int code set to 1 by default; the style values are not named by any constants class
        /// in this file.
        /// </summary>
        public int BaselineStyle { get; set; }

        /// <summary>
        /// The top and bottom thickness values are separate ints, both 1 by default.
        /// </summary>
        public int TopLineThickness { get; set; }

        public int BottomLineThickness { get; set; }
    }

    /// <summary>
    /// 常规K线
    /// </summary>
    public class NormalKLine
    {
        /// <summary>
        /// Only a falling-body brush exists here. Unlike AverageKLine and SolidKLine, this class
        /// has no BodyRiseBrush property, so KLineParameter sets five keys for it.
        /// </summary>
        public string BodyFallBrush { get; set; }

        public string BorderRisePen { get; set; }

        public string BorderFallPen { get; set; }

        /// <summary>
        /// Line pens default to the same Red6/Green6 pair as the borders.
        /// </summary>
        public string LineRisePen { get; set; }

        public string LineFallPen { get; set; }
    }

    /// <summary>
    /// 均价K线
    /// </summary>
    public class AverageKLine
    {
        /// <summary>
        /// Six keys: body, border and line, each with a rise and a fall variant. All six get Red6
        /// or Green6 defaults.
        /// </summary>
        public string BodyRiseBrush { get; set; }

        public string BodyFallBrush { get; set; }

        public string BorderRisePen { get; set; }

        public string BorderFallPen { get; set; }

        public string LineRisePen { get; set; }

        public string LineFallPen { get; set; }
    }

    /// <summary>
    /// 空心K线
    /// </summary>
    public class SolidKLine
    {
        /// <summary>
        /// Same six-key shape as AverageKLine but a separate class with no shared base, so values
        /// must be copied property by property between them.
        /// </summary>
        public string BodyRiseBrush { get; set; }

        public string BodyFallBrush { get; set; }

        public string BorderRisePen { get; set; }

        public string BorderFallPen { get; set; }

        public string LineRisePen { get; set; }

        public string LineFallPen { get; set; }
    }

    /// <summary>
    /// 线性图
    /// </summary>
    public class LinearMap
    {
        /// <summary>
        /// SourcePrice and LinearType are both enum names stored as strings, starting as ClosePrice
        /// and Normal.
        /// </summary>
        public string SourcePrice { get; set; }

        public string LinePen { get; set; }

        /// <summary>
        /// Inside LinearMap this string property hides the LinearType enum name. The initializer in
        /// KLineParameter can still refer to the enum because that class has no member of that
        /// name.
        /// </summary>
        public string LinearType { get; set; }

        public int LineThickness { get; set; }
    }

    /// <summary>
    /// 塔型线
    /// </summary>
    public class TowerKLine
    {
        /// <summary>
        /// Three keys only: the falling body and the two border pens. It has no line pens and no
        /// rising-body brush.
        /// </summary>
        public string BodyFallBrush { get; set; }

        public string BorderRisePen { get; set; }

        public string BorderFallPen { get; set; }
    }

    /// <summary>
    /// 周期项
    /// </summary>
    public class CrossPeriodItem
    {
        /// <summary>
        /// 周期枚举ID
        /// </summary>
        public int PeriodId { get; set; }

        /// <summary>
        /// 周期名称
        /// </summary>
        public string PeriodName { get; set; }

        /// <summary>
        /// 周期是否可选
        /// </summary>
        public bool IsChecked { get; set; }
    }

    /// <summary>
    /// 周期范围
    /// </summary>
    public class CrossPeriodRange
    {
        /// <summary>
        /// 周期级别是否选中
        /// </summary>
        public bool IsChecked { get; set; }

        /// <summary>
        /// 周期级别
        /// </summary>
        public string PeriodLevel { get; set; }

        /// <summary>
        /// 包含的周期列表
        /// </summary>
        public List<CrossPeriodItem> CrossPeriodList = new List<CrossPeriodItem>();
    }

    /// <summary>
    /// 联动菜单
    /// </summary>
    public class ChartLinkage
    {
        /// <summary>
        /// 同界面组 联动十字光标
        /// </summary>
        public bool IsCrossLineLink { get; set; }

        /// <summary>
        /// 同界面组 联动分时
        /// </summary>
        public bool IsTimeLink { get; set; }

        /// <summary>
        /// 同界面组 联动周期
        /// </summary>
        public bool IsPeriodLink { get; set; }

        /// <summary>
        /// 同界面组 联动品种
        /// </summary>
        public bool IsSecurityLink { get; set; }


        /// <summary>
        /// 同界面组 联动时间范围
        /// </summary>
        public bool IsTimeRangeLink { get; set; }


        /// <summary>
        /// 报价界面联动范围
        /// </summary>
        public int QuotationPageLinkRange { get; set; } = 1;

        /// <summary>
        /// DIY界面联动范围
        /// </summary>
        public int DiyPageLinkRange { get; set; }


        /// <summary>
        /// 多品种行情界面联动范围
        /// </summary>
        public int MultiStockPageLinkRange { get; set; } = 1;

        /// <summary>
        /// DIY界面小组件联动范围
        /// </summary>
        public int SmallChartLinkRange { get; set; } = -1;

        #region 获取内定范围
        /// <summary>
        /// 获取内定范围等级
        /// </summary>
        /// <param name="chartGroupType"></param>
        /// <returns></returns>
        public int GetLinkRange(ChartGroupBusType chartGroupType)
        {
            // Starts at 1, which is returned for any group type that none of the branches below
            // matches.
            int range = 1;
            if (chartGroupType == ChartGroupBusType.QuotationChartGroup)
            {
                // For example, QuotationChartGroup returns QuotationPageLinkRange, which is 1
                // unless changed.
                range = QuotationPageLinkRange;
            }
            else if (chartGroupType == ChartGroupBusType.DiyPageGroup)
            {
                // DiyPageGroup returns DiyPageLinkRange, which has no initializer and so is 0 by
                // default.
                range = DiyPageLinkRange;
            }
            else if (chartGroupType == ChartGroupBusType.MultiStockPage)
            {
                // MultiStockPage returns MultiStockPageLinkRange, initialised to 1.
                range = MultiStockPageLinkRange;
            }
            else if (chartGroupType == ChartGroupBusType.SmallChartGroup)
            {
                // SmallChartGroup returns SmallChartLinkRange, -1 by default. Values are passed
                // back unchanged with no range check.
                range = SmallChartLinkRange;
            }

            return range;
        }

        #endregion

    }
}
