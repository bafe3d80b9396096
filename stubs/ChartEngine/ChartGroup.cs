// Stand-in for the chart engine's chart group (the engine and its renderer are absent):
// the widget the program's chart callers cast to IRefactoryChartGroup, IChartRegisterable,
// ISecuritySettable, IChartChangePeriodEvent, ITrendChartGroupSettable, ICandleChartGroupSettable,
// IChartGroupForMultiChart and IChartGroupShortCut. It holds the security and period it is given and
// their bars from the quote service (CandleData), and is the chart Privotec.DrawLineTool's draw-line functions draw
// on: their visuals on a layer under a transparent mask canvas whose mouse input (and the delete
// and escape keys) goes to them. It draws no bar, axis, indicator, title, cross line or menu of its
// own; its indicator, title, zoom and period-key settings are only kept.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Flight.Base;
using Privotec.Core;
using Privotec.Interface;
using Privotec.Sdk.ModuleModel;
using Chart = Drawing.Abstraction.Interface;

namespace ChartEngine
{
    public class ChartGroup : Widget, IRefactoryChartGroup, ISecuritySettable, IChartChangePeriodEvent,
        ITrendChartGroupSettable, ICandleChartGroupSettable, IChartGroupForMultiChart, IChartGroupShortCut,
        Chart.IGetContainer, Chart.IChartContainer, Chart.IElementMask
    {
        private readonly PlotArea _plotArea = new PlotArea();
        private readonly CandleData _data;
        private readonly Grid _grid = new Grid();
        private readonly VisualLayer _layer = new VisualLayer();
        private readonly Canvas _mask = new Canvas { Background = Brushes.Transparent, ClipToBounds = true };
        private Security _security = Security.BadSecurity;
        private Period _period;

        public ChartGroup(ChartFamily family)
        {
            _period = family == ChartFamily.Candle ? Periods.day : Periods.trend;
            _data = new CandleData(_plotArea);
            _grid.Children.Add(_layer);
            _grid.Children.Add(_mask);
            Child = _grid;
            Focusable = true;
            SizeChanged += (sender, e) =>
            {
                _plotArea.SetParentSize(e.NewSize);
                Notify(Chart.EventType.CandleButtonLoad, null);
            };
            _mask.MouseDown += (sender, e) => { Focus(); Notify(e.ClickCount > 1 ? Chart.EventType.MouseDoubleClickMain : Chart.EventType.MouseDownMain, e); };
            _mask.MouseUp += (sender, e) => Notify(Chart.EventType.MouseUpMain, e);
            _mask.MouseMove += (sender, e) => Notify(Chart.EventType.MouseMove, new Chart.ChartEventArgs { RealEventArgs = e });
            KeyDown += (sender, e) =>
            {
                // The delete and escape keys go to the draw-line component, as the tool expects them.
                if (e.Key == Key.Delete || e.Key == Key.Escape)
                    Notify(e.Key == Key.Escape ? Chart.EventType.EscKeyDown : Chart.EventType.KeyDown, new Chart.KeyResultArgs(Chart.ComponentType.DrawLine) { RealEventArgs = e });
            };
        }

        public Security security
        {
            get => _security;
            set
            {
                if (Security.IsNullOrBad(value) || value.Equals(_security))
                    return;
                _security = value;
                Notify(Chart.EventType.SecurityChanged, new Chart.SecurityChangedArgs(value));
                _ = FeedAsync();
            }
        }

        public Period module_period
        {
            get => _period;
            set
            {
                if (!Period.IsNullOrBad(value) && !value.Equals(_period))
                {
                    _period = value;
                    ChartChangePeriodEventHandler?.Invoke(this, value.name, value.GetRealId());
                    _ = FeedAsync();
                }
            }
        }

        public event IChartChangePeriodEvent.ChartChangePeriodDelegate ChartChangePeriodEventHandler;

        public override void StartDataFeed() => _ = FeedAsync();

        /// <summary>Loads the bars of the security and period, then has the functions load and draw their lines on them (not when the bars could not be asked for).</summary>
        private async Task FeedAsync()
        {
            if (Security.IsNullOrBad(_security))
                return;
            try
            {
                await _data.LoadAsync(_security, _period);
            }
            catch (Exception ex)
            {
                Privotec.Util.LogHelper.Quote.LogError($"[ChartGroup] bars of {_security} not loaded: {ex.Message}");
                return;
            }
            await Dispatcher.InvokeAsync(() =>
            {
                Notify(Chart.EventType.StartDataFeed, null);
                Notify(Chart.EventType.CandleButtonLoad, null);
            });
        }

        private void Notify(Chart.EventType type, EventArgs e)
        {
            foreach (var function in MainFuncList.OfType<ChartFunctionSlot>().Select(s => s.Function).ToList())
            {
                if (function.NeededEvents.Contains(type))
                    function.OnNotifyCustomizedEvent(type, e);
            }
        }

        private void OnFunctionNotify(Chart.EventType type, object sender, EventArgs e)
        {
            if (type == Chart.EventType.SetCusor && e is Chart.CursorArgs cursor)
                _mask.Cursor = cursor.ChartCursor;
            else if (type == Chart.EventType.DrawLineSetSecurity && e is Chart.SecurityChangedArgs changed)
                security = changed.NewSecurity;
        }

        #region IChartRegisterable
        public List<IChartFunction> MainFuncList { get; set; } = new List<IChartFunction>();

        /// <summary>A draw-line function gets this chart, its data and, when the chart has a security, its lines.</summary>
        public void RegisterFunction(IChartFunction value)
        {
            if (value == null || MainFuncList.Contains(value))
                return;
            MainFuncList.Add(value);
            if (value is ChartFunctionSlot slot)
            {
                slot.Function.Containers = this;
                slot.Function.DataProvider = _data;
                slot.Function.NotifyHostEvent += OnFunctionNotify;
                slot.Function.RegistComponent();
                if (!Security.IsNullOrBad(_security))
                {
                    slot.Function.OnNotifyCustomizedEvent(Chart.EventType.SecurityChanged, new Chart.SecurityChangedArgs(_security));
                    _ = FeedAsync();
                }
            }
        }

        public IChartFunction GetChartFunction(ComponentType type) => MainFuncList.FirstOrDefault(f => f.componentType == type);
        #endregion

        #region Drawing.Abstraction chart
        public Chart.IChartContainer MasterChart { get => this; set { } }

        /// <summary>No cross line: the chart draws none.</summary>
        public Chart.ICrossLineController CrossLineController { get; set; }

        public Grid ChartGrid { get => _grid; set { } }

        public Chart.IPlotArea GetPlotAreaData() => _plotArea;

        public void AdjustVisuals(Chart.IPaintDrawingVisual visual, Chart.VisualType visualType, Chart.VisualLevelType visualLevelType, Chart.CurdType curd)
        {
            if (visual == null)
                return;
            if (curd == Chart.CurdType.Add)
                _layer.Add(visual.AsDrawingVisual());
            else
                _layer.Remove(visual.AsDrawingVisual());
        }

        public Chart.IElementMask GetElementMask() => this;

        public Canvas AsCanvas() => _mask;

        public void AddTopControl(UIElement control, Dock dock)
        {
            if (!_mask.Children.Contains(control))
                _mask.Children.Add(control);
        }

        public void RemoveTopControl(UIElement control) => _mask.Children.Remove(control);

        /// <summary>No title bar.</summary>
        public void HideTopTitleBar(bool isShow)
        {
        }

        public void SetEmptyWidth(double width)
        {
        }

        public void ResizeOverlapTitleMargin()
        {
        }
        #endregion

        #region IRefactoryChartGroup
        /// <summary>The layout is made with the chart.</summary>
        public void InitializeLayout()
        {
        }

        public bool IsOutOfMainChartRange(Point point) =>
            !_plotArea.GetPlotArea().Contains(ParentGrid != null ? ParentGrid.TranslatePoint(point, _mask) : point);

        public bool is_have_cross_line { get; set; }
        public bool menu_is_show_cross_line { get; set; }
        public bool ZoomEnableWhenCrossLineHidden { get; set; }
        public bool IsShowMainChartBtn { get; set; }
        public ChartGroupBusType ChartGroupType { get; set; }
        public string SubPageName { get; set; }
        public Grid ParentGrid { get; set; }
        public ChartGridLayoutParams ChartGridLayoutSetting { get; set; }
        public bool DrawlineControlVisibleChanged { get; set; }
        public bool CanShowWaterMark { get; set; }
        public bool IsMainIndicatorSettingEnable { get; set; }
        public bool IsMainIndicatorCloseIconEnable { get; set; }
        public bool IsIndicatorChangeIconEnable { get; set; }
        public bool IsDoubleClickToMainChartGroup { get; set; }
        public bool IsAllowDeputyDrag { get; set; }
        public ChartDisplayContext ChartDisContext { get; set; }
        public Action<HotkeyEnum, object, KeyEventArgs> PreviewKeyDownAction { get; set; }
        public Action<HotkeyEnum, object, KeyEventArgs> KeyDownAction { get; set; }
        #endregion

        #region IIndictorKeysSettable: kept only, the chart shows no indicator
        public HashSet<string> AllIndicatorKeys { get; set; } = new HashSet<string>();
        public HashSet<string> OpenedIndicatorKeys { get; set; } = new HashSet<string>();
        public string SelectIndicatorName { get; set; }
        public bool IsShowLeastOneViceIndicator { get; set; }
        public Dictionary<string, double> ProportionRecordDic { get; set; }
        public string SelectIndicatorSize { get; set; }
        public Dictionary<string, string> CandleMainIndicatorVisibleDic { get; set; }
        public List<string> CandleMainShortCutKeyIndicatorList { get; set; }
        public List<string> CandleViceShortCutKeyIndicatorList { get; set; }
        public List<string> TrendMainShortCutKeyIndicatorList { get; set; }
        public List<string> TrendViceShortCutKeyIndicatorList { get; set; }
        public bool IsEnableIndicatorTitlePanel { get; set; }
        public bool IsShowIndicatorExpandBtn { get; set; }
        public bool IsShowIndicatorListBtn { get; set; }
        public bool IsShowIndicatorSetBtn { get; set; }
        public bool IsShowIndicatorCloseBtn { get; set; }
        public bool IsShowIndicatorManage { get; set; }
        public bool IsLoadIndicatorsBySecurity { get; set; }
        public bool IsLoadFunctionsBySecurity { get; set; }
        public bool IsLoadIndicatorPropBySecurity { get; set; }

        public void OuterSetIndicatorPanelVisible(bool defaultVisible, bool isShowIndicatorPanelByChartSet)
        {
        }

        public void RecordOriDeputyChartSize()
        {
        }

        public HashSet<string> GetShowIndicators() => new HashSet<string>(OpenedIndicatorKeys);

        public void RefreshIndicators()
        {
        }
        #endregion

        #region ITrendChartGroupSettable, ICandleChartGroupSettable: kept only, beside the bars
        /// <summary>The key the page remembers the trend chart's period under: no chart reads it here.</summary>
        public void SetPeriodKeyValue(string periodKey)
        {
        }

        /// <summary>Asks the bars again.</summary>
        public void RefreshMultipleTrend() => _ = FeedAsync();

        /// <summary>No history trend: the chart shows the latest bars.</summary>
        public void SetHistoryTrend(bool isHistoryTrend, DateTime historyDate, string yesterdayStr, double yesterdayPreClose, bool isLatestDay)
        {
        }

        public bool IsSupportMultipleTrend { get; set; }
        public bool IsSupportShowBidTrend { get; set; }
        public ZoomIndexMemoryTypes ZoomIndexMemoryType { get; set; }
        public int ZoomIndex { get; set; }
        public event GetDiyWidgetDelegate GetDiyInfoAction;
        public bool IsEnableKLinePosiMemory { get; set; }
        public DateTime FirstKLineDateTime { get; set; }
        public int FirstKLineInverseIndex { get; set; }
        public bool IsShowTitleRiseFallInfo { get; set; }
        #endregion

        #region IChartGroupForMultiChart, IChartGroupShortCut: no title, cross line, zoom or indicator; settings kept
        public bool ShowSimpleTrendTitle { get; set; }
        public bool ShowSimpleCandleTitle { get; set; }
        public bool ShowRiseFallInfo { get; set; }
        public bool ShowMainIndicatorInfo { get; set; }
        public bool IsMultiStockPageNeedReloadIndicators { get; set; }
        public string DeputyIndicatorExpandKey { get; set; }
        public string MainIndicatorOrder { get; set; }
        public string CandleMainShortCutKeyIndicators { get; set; }
        public string CandleViceShortCutKeyIndicators { get; set; }
        public string TrendMainShortCutKeyIndicators { get; set; }
        public string TrendViceShortCutKeyIndicators { get; set; }
        public IIndicatorManage SelectorPopManage { get; set; }

        public string GetSelectedMainDicator() => SelectIndicatorName;

        public void SetSelectedMainDicator(string indicatorId) => SelectIndicatorName = indicatorId;

        public void SetMainIndicator(string indicatorId, bool isSelected) => SetDeputyIndicator(indicatorId, isSelected);

        public void SetDeputyIndicator(string indicatorId, bool isSelected)
        {
            if (isSelected)
                OpenedIndicatorKeys.Add(indicatorId);
            else
                OpenedIndicatorKeys.Remove(indicatorId);
        }

        public void SetSingleDeputyDicator(string indicatorId) => SetDeputyIndicator(indicatorId, true);

        public void RestoreAllIndicator(HashSet<string> allIndicators, HashSet<string> showIndicators)
        {
            AllIndicatorKeys = allIndicators;
            OpenedIndicatorKeys = showIndicators;
        }

        public List<string> GetMainIndicatorOrderList() => new List<string>();

        public void SetTitleEmptyWidth(double emptyWidth, bool isLeftEmpty) => SetEmptyWidth(emptyWidth);

        public bool IsOutPlotRange() => !_plotArea.GetPlotArea().Contains(Mouse.GetPosition(_mask));

        public bool IsInYAxisAreaClick(EventArgs e) => false;

        /// <summary>No cross line: no time (year 1).</summary>
        public DateTime GetCrossDateTime() => default;

        /// <summary>The time of the bar before a time; year 1 when there is none.</summary>
        public DateTime GetPreDateTime(DateTime dateTime) => _data.GetAllCandleCacheData().Keys.LastOrDefault(t => t < dateTime);

        /// <summary>Every bar is shown: nothing to move to.</summary>
        public void MoveToDate(DateTime beginTime, DateTime endTime, Period sourcePeriod, DateTime tradeTime, bool candEqual, bool showLine = true)
        {
        }

        public void SetShadowEnable(bool enable)
        {
        }

        public void HideCrossLines()
        {
        }

        public void ResetChart()
        {
        }

        public void ZoomInChart()
        {
        }

        public void ZoomOutChart()
        {
        }

        public void ExpandDefaultIndicator()
        {
        }

        /// <summary>The chart hotkeys switch indicators or trade lines, which the chart has none of.</summary>
        public void ShortCutNotify(HotkeyEnum hotkeyEnum, object paramter = null)
        {
        }
        #endregion
    }
}
