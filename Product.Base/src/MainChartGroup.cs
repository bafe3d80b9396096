/*
 * Hosts intraday (trend), candle and tick chart groups behind one period tab bar, with a combo box
 * for periods that do not fit, toolbar icons (drawline, warn line, screenshot, full screen) and a
 * custom-period popup. Setting the security pushes it to the F10 page, the multi-period page and,
 * for Diy and Indicator groups, to every child chart group, then resets the default command and
 * reapplies periods. A chosen period command is stored in one of three places depending on mode: a
 * Diy field, a local field persisted via SavePeriodMemory, or the shared QuotationInstance keyed
 * by the owner window ID. Period-list edits are broadcast through InvokeApplyPeriod, and only
 * visible groups reapply them.
 */
using Flight.API;
using Flight.Base;
using Privotec.Api.Quotes;
using Privotec.BusinessModule;
using Privotec.Cbas;
using Privotec.CompositeControl;
using Privotec.Core;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Sdk;
using Privotec.Sdk.ModuleModel;
using Privotec.Sdk.QuoteReplay;
using Privotec.UI;
using Privotec.UI.Controls;
using Jalsavan.Sdk;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Product.Base {
    /// <summary>
    /// 主图组(K线、分时、分页签的)
    /// </summary>
    public partial class MainChartGroup : Widget, ISecuritySettable, IMainChartGroupParamter, IMainChartGroupPageInteractive, IChartGroupMouseOver, IDiyConfig, IDiyMenuItemSettable, IHotKeyboardGlobal, IChartPeriodLinkage {
        const int TRENDPERIODID = 8192;
        #region 字段

        private string _radioBtnGroupName;
        List<PrivotecTag> _btnList;   // 所有分时/日K线 按钮列表
        PrivotecTag _currentSelectTabItem; // 当前选中项
        PrivotecTag _lastSelectTabItem; //最后一次点击选择项目
        List<UIElement> _groupControlList;
        protected bool _isFullScreen = false; //是否全屏
        private string _pageName;  // 页面名称，如K线页面或者分时页面

        private bool _isChangingPeriod;
        /// <summary>
        /// Selected period command used only when ChartGroupType is Diy; the tab and combo handlers
        /// write here instead of the shared per-window store.
        /// </summary>
        QuotationBarCommandInfo _diySelectCommand;
        /// <summary>
        /// Selected period command used when the display context asks for local selection; every
        /// write is followed by SavePeriodMemory.
        /// </summary>
        QuotationBarCommandInfo _localSelectCommand;

        private List<IChartFunction> trendFunctionList;
        private List<IChartFunction> candleFunctionList;
        private List<IChartFunction> tickFunctionList;

        /// <summary>
        /// Gate for CmbPeriod_SelectionChanged: while false, selection changes in the period combo
        /// are ignored entirely.
        /// </summary>
        private bool _isAllowChangePeriod;
        private Period _currentPeriod;
        private bool _f12KeyEnable;
        private bool _screenShotWindowOpened;
        private bool _tickEnable;
        private bool _drawlineControlInited;
        private LayoutWindow _ownerWindow;
        private bool _isSetPeriodLink;
        private ChartDisplayContext _chartContext;
        /// <summary>
        /// When non-empty, this key overrides every other source in PeriodKey.
        /// </summary>
        private string _periodKey;
        /// <summary>
        /// When true, IsCandleDefault is false whatever the display context says.
        /// </summary>
        private bool _blockCandleDefault;
        public bool IsCheckSetFocus;
        private double _currentMaxAvailableTrendCount;
        private bool _diyPageDrawlineBorderVisible;
        private ContextMenu _moreOptionContextMenu;
        private MultipleSelectMenuItem _indicatorSelectMenuItem;
        private MultipleSelectMenuItem _crossFloatMenuItem;
        private MenuItem _trendBSMenuItem;
        private MenuItem _candleBSMenuItem;
        private string _trendOpenedIndicatorName;
        private string _trendSelectIndicatorSize;
        private string _trendMainVisibleIndicator;
        private string _trendViceVisibleIndicator;
        private string _candleSelectIndicatorName;
        private string _candleOpenedIndicatorSize;
        private string _candleMainVisibleIndicator;
        private string _candleViceVisibleIndicator;
        private string _mainIndicatorOrder;
        private string _zoomIndex;
        private DockPanel _chartTabBar;
        private DockPanel _chartMainPanel;
        private DockPanel _periodPanel;
        private DockPanel _rightPanel;
        private DockPanel _midPanel;
        private Border _drawlineControlBorder;
        private UIElement _drawlineControl;
        /// <summary>
        /// Full list of period items; OnPeriodSizeChanged gives the combo either this list or the
        /// subset whose tabs were collapsed.
        /// </summary>
        private List<PeriodItem> _originalPeriodItems;
        public Split_Button MultiPeriodSplitButton;
        private Popup _multiPeriodPop;
        private layoutSelector _multiPeriodLayout;
        private Timer _multiTimer;
        private Button _btnDiy;
        private Button _btnOk;
        private PrivotecSwitchIcon _leftButton;
        private PrivotecSwitchIcon _rightButton;
        private string _ImageLeft;
        private string _ImageRight;
        private PrivotecIcon _drawlineIcon;
        private PrivotecIcon _warnLineIcon;
        private PrivotecIcon _tradeLineIcon;
        private PrivotecIcon _screenShotIcon;
        private PrivotecIcon _moreOptionIcon;
        private PrivotecIcon _chartLinkIcon;
        private ChartLinkagePopup _chartLinkPopup;
        private Label _fullscreenButton;
        private PrivotecIcon _imgFullscreenOpen;
        private PrivotecIcon _imgFullscreenClose;
        private Grid ControlGrid;
        private Widget _trendChartGroup;
        private Widget _candleChartGroup;
        private Widget _tickChartGroup;
        private F10WebPage _f10Page;
        /// <summary>
        /// Period restored for Diy groups; its IsBad flag decides whether the security setter
        /// resets to the default command.
        /// </summary>
        private Period _diyPeriod;
        private double? _pendingDiyTrendCount;
        private Dictionary<string, double> _diyTrendIndicatorProportionConfig;
        private HashSet<string> _diyTrendOpenedIndicatorKeys;
        private Dictionary<string, double> _diyCondleIndicatorProportionConfig;
        private HashSet<string> _diyCondleShowIndicatorKeys;
        private Dictionary<string, string> _diyMainIndicatorOrderConfig;
        private List<string> _candleDiyMainIndicatorVisibleList;
        private List<string> _candleDiyViceIndicatorVisibleList;
        private List<string> _trendDiyMainIndicatorVisibleList;
        private List<string> _trendDiyViceIndicatorVisibleList;
        private Grid _parentGrid;
        public int _diyZoomIndex;
        private IDiyContainerGettable _diyContainer;
        private List<DiyMenuItem> _menuItems;


        #endregion

        #region 属性
        /// <summary>
        ///  合约属性
        /// </summary>
        public Security security {
            get {
                return _security;
            }
            // Every step below runs even when the same security is assigned again, so re-setting
            // it still reapplies periods and refreshes children.
            set {
                if (_security != value) {
                    _security = value;
                }
                if (_f10Page != null) {
                    _f10Page.security = value;
                }
                if (_mutilPeriodPage != null) {
                    _mutilPeriodPage.security = value;
                }
                SetF10Tag();
                // Diy groups keep their saved command unless the saved Diy period is bad; every
                // other group type always falls back to the default command.
                if ((_chartGroupType == ChartGroupBusType.Diy && _diyPeriod.IsBad) || _chartGroupType != ChartGroupBusType.Diy) {
                    SetDefaultCommand();
                }

                ApplyPeriods();

                // Switches to the saved Diy period on the first security change only. The flag is
                // cleared only inside this branch, so while the Diy period is bad the switch stays
                // armed for later changes.
                if (isFirstChangeSecurity && !_diyPeriod.IsBad) {
                    ChangePeriodAndButton(_diyPeriod);
                    isFirstChangeSecurity = false;
                }

                // The Diy and Indicator branches are identical; for any other group type the child
                // chart groups do not receive the security here. Each child is reached through an
                // ISecuritySettable cast.
                if (_chartGroupType == ChartGroupBusType.Diy) {
                    if (_trendChartGroup != null) {
                        (_trendChartGroup as ISecuritySettable).security = value;
                    }
                    if (_candleChartGroup != null) {
                        (_candleChartGroup as ISecuritySettable).security = value;
                    }
                    if (_tickChartGroup != null) {
                        (_tickChartGroup as ISecuritySettable).security = value;
                    }

                } else if (_chartGroupType == ChartGroupBusType.Indicator) {
                    if (_trendChartGroup != null) {
                        (_trendChartGroup as ISecuritySettable).security = value;
                    }
                    if (_candleChartGroup != null) {
                        (_candleChartGroup as ISecuritySettable).security = value;
                    }
                    if (_tickChartGroup != null) {
                        (_tickChartGroup as ISecuritySettable).security = value;
                    }
                }

                // Runs after the children have the new security, followed by the drawline panel
                // and the trend combo refresh.
                SetSecurityShareable();

                SetDrawlineControlNewSecurity();

                RefreshTrendComboBox();
            }
        }
        ChartGroupBusType _chartGroupType;

        /// <summary>
        /// Cleared by the security setter once the saved Diy period has been applied.
        /// </summary>
        bool isFirstChangeSecurity = true;

        /// <summary>
        /// 图表类型
        /// </summary>
        public ChartGroupBusType ChartGroupType {
            get {
                return _chartGroupType;
            }
            set {
                _chartGroupType = value;
            }
        }

        Security _security;

        public Action<HotkeyEnum, object, KeyEventArgs> PreviewKeyDownAction {
            get; set;
        }

        public Action<HotkeyEnum, object, KeyEventArgs> KeyDownAction {
            get; set;
        }

        /// <summary>
        /// Without a display context the toolbox is shown for every group type except Diy; with a
        /// context its flag alone decides.
        /// </summary>
        private bool ISToolBoxShow {
            get {
                if (_chartContext != null) {
                    return _chartContext.ToolBoxShow;
                }
                return ChartGroupType != ChartGroupBusType.Diy;
            }
        }

        private bool ISToolBoxArrowShow {
            get {
                if (_chartContext != null) {
                    return _chartContext.ToolBoxToogleShow;
                }
                return ChartGroupType != ChartGroupBusType.Diy;
            }
        }

        private bool ISToolBoxMultiperiodShow {
            get {
                if (_chartContext != null) {
                    return _chartContext.ToolBoxMultiPeriodShow;
                }
                return ChartGroupType != ChartGroupBusType.Diy;
            }
        }

        /// <summary>
        /// Unlike the other toolbox flags, F10 is shown when no context exists, regardless of group
        /// type.
        /// </summary>
        private bool ISToolBoxSecurityInfoShow {
            get {
                return _chartContext == null || _chartContext.ToolBoxF10Show;
            }
        }

        /// <summary>
        /// Double-click jumps are off unless a context explicitly enables them.
        /// </summary>
        private bool IsTrendDoubleClickJump {
            get {
                return _chartContext != null && _chartContext.DoubleClickTrendJump;
            }
        }

        private bool IsCandleDoubleClickJump {
            get {
                return _chartContext != null && _chartContext.DoubleClickCandleJump;
            }
        }

        private bool UseLocalSelected {
            get {
                return _chartContext != null && _chartContext.UseLocalSelected;
            }
        }

        /// <summary>
        /// True for any memory type other than the literal "normal"; false when there is no
        /// context.
        /// </summary>
        private bool LocalSelectedNeedSave {
            get {
                return _chartContext != null && _chartContext.PeriodMemType != "normal";
            }
        }

        /// <summary>
        /// Precedence: explicit _periodKey, then the context key (returned as is, even if empty),
        /// then the Diy container hash code, else an empty string.
        /// </summary>
        private string PeriodKey {
            get {
                if (!string.IsNullOrEmpty(_periodKey)) {
                    return _periodKey;
                }
                if (_chartContext != null) {
                    return _chartContext.PeriodMemKey;
                }
                if (DiyContainer != null) {
                    return DiyContainer.DiyContainerHashCode.ToString();
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Needs a context whose DefaultCandle is set and must not be blocked by
        /// _blockCandleDefault.
        /// </summary>
        private bool IsCandleDefault {
            get {
                return _chartContext != null && !_blockCandleDefault && _chartContext.DefaultCandle;
            }
        }

        /// <summary>
        /// True only for the literal deputy memory type "small".
        /// </summary>
        private bool IsSmallChartDeputy {
            get {
                return _chartContext != null && _chartContext.DeputyMemType == "small";
            }
        }

        private PrivotecTag _candleTag { get; set; }

        private PrivotecTag _trendTag { get; set; }

        private DualDisplayComboBox _trendComboBox { get; }

        private PrivotecTag _cmbPeriodTag { get; set; }

        private DualDisplayComboBox _cmbPeriod { get; }

        private PrivotecTag _multiPeriodModeTag { get; set; }

        private PrivotecTag _f10Tag { get; set; }

        private PrivotecTag _morePeriodTag { get; set; }

        private Popup _morePeriodDropDownPopup { get; }

        private StackPanel _morePeriodSelector { get; }

        private MultiPeriodChartGroup _mutilPeriodPage { get; set; }

        /// <summary>
        /// Factory that sets up group, indicator sets and function lists before InitView runs, then
        /// sets zoom memory to trend-and-candle.
        /// </summary>
        public static MainChartGroup CreateMainChartGroup(LayoutWindow ownerWindow, WidgetGroup group = null, ChartDisplayContext displayContext = null, string pageName = "", ChartGroupBusType type = ChartGroupBusType.Indicator) {
            MainChartGroup mainChartGroup = new MainChartGroup(ownerWindow, displayContext);
            var trendComponents = FuncComponentConfigManager.Instance.GetAllTrendComponents();
            var candleComponents = FuncComponentConfigManager.Instance.GetAllCandleComponents();
            var tickComponents = FuncComponentConfigManager.Instance.GetAllTickComponents();
            // A null group falls back to the in-layout widget group.
            if (group == null) {
                mainChartGroup.CastGroup = WidgetGroups.InLayout;
            } else {
                mainChartGroup.CastGroup = group;
            }
            // The trend indicator set starts empty, while the tick set starts with the tick
            // indicator id.
            mainChartGroup.TrendIndicator = new HashSet<string>();
            mainChartGroup.TickIndicator = new HashSet<string>() { IndicatorIds.TickIndicatorId};
            mainChartGroup.TrendFuncList = trendComponents;
            mainChartGroup.CandleFuncList = candleComponents;
            mainChartGroup.TickFuncList = tickComponents;

            // The group type is set to the requested type before InitView runs.
            mainChartGroup.ChartGroupType = type;
            (mainChartGroup as IMainChartGroupPageInteractive).InitView(pageName, true);
            (mainChartGroup as IMainChartGroupPageInteractive).SetZoomIndexMemoryType(ZoomIndexMemoryTypes.TrendAndCandle);
            return mainChartGroup;
        }

        #endregion


        #region 方法

        /// <summary>
        /// InitDrawlinePanel must succeed before anything happens. The community tab opens only
        /// when the panel is about to be shown (border currently hidden) and the chart config
        /// enables it; the panel visibility is then toggled.
        /// </summary>
        private void DrawlineIcon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            if (InitDrawlinePanel()) {
                if (!_drawlineControlBorder.IsVisible && AppService.ConfigAccessor.Get<ChartShowConfig>().OpenCommunityWhenEnterDrawline) {
                    AppService.ConsoleEvent.InvokeOpenCommunityTabEvent(true, this.security.Market.ToString(), this.security.Code.ToString());
                }
                SetDrawLineContorlVisible(!_drawlineControlBorder.IsVisible, true);
                CbasControl.SendActionInPage(25043, CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, "画线", "打开");
            }
        }

        /// <summary>
        /// During quote replay in this window, warn-line drawing is refused with a tip and nothing
        /// else happens.
        /// </summary>
        private void WarnLineIcon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            if (QuoteReplayManager.GetCurrentWindowReplayStatus(_ownerWindow.ID)) {
                QuoteReplayManager.ShowUnsupportedTip("回放中暂不支持预警画线");
                return;
            }
            AppService.GetService<IConsoleEventService>().InvokeNotifyDrawWarnLine();
            CbasControl.SendActionInPage(25044, CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, "预警画线");
        }

        private async void TradeLineIcon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            await OpenIndicatorConfig();
        }

        /// <summary>
        /// Same replay guard as the warn line: screenshot sharing is refused while this window is
        /// replaying.
        /// </summary>
        void ScreenShot_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            if (QuoteReplayManager.GetCurrentWindowReplayStatus(_ownerWindow.ID)) {
                QuoteReplayManager.ShowUnsupportedTip("回放中暂不支持截图分享");
                return;
            }
            StartScreenShotShare();
        }

        /// <summary>
        /// Reacts only in Trend groups and only when the event's market and code equal the current
        /// security. For futures, spot or option markets it leaves full screen, then raises a
        /// synthetic left-button-up on the right toggle button if the saved layout marks that
        /// button as collapsed.
        /// </summary>
        private void ConsoleEvents_OpenCommunityTabEvent(bool sync, string market, string code) {
            var sec = new Security(market, code);
            if (ChartGroupType == ChartGroupBusType.Trend) {
                if (sec == null || security.Equals(sec)) {
                    if (security.Market.IsFutureOrSpot() || security.Market.IsOption() || security.Market.IsOptionOrArbitrageMarket()) {
                        if (_isFullScreen) {
                            UnFullScreen();
                        }
                        var toolboxState = personal_center.instance.GetLayoutValue(QuotationLayoutKeys.SHSZ, "collapsed_button");
                        if (_rightButton != null && toolboxState.Contains("quotation_page_right_button")) {
                            var ev = new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left) {
                                RoutedEvent = UIElement.MouseLeftButtonUpEvent
                            };
                            _rightButton?.RaiseEvent(ev);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hidden groups skip the broadcast, so they only pick up the new periods when something
        /// else reapplies them.
        /// </summary>
        private void ConsoleEvents_ApplyPeriod() {
            if (IsVisible) {
                ApplyPeriods();
            }
        }

        /// <summary>
        /// One-shot Loaded handler: it unsubscribes itself first so reloading the control does not
        /// repeat this work.
        /// </summary>
        private void OnOnceLoaded(object sender, RoutedEventArgs e) {
            Loaded -= OnOnceLoaded;

            string drawlineVisible = _ownerWindow.QuotationPageConfig.GetValue("DrawlineControlVisible", "");
            // The saved flag is compared case-insensitively against "true", and Diy groups never
            // highlight the drawline icon here.
            if (!string.IsNullOrEmpty(drawlineVisible) && drawlineVisible.ToLower() == "true" && ChartGroupType != ChartGroupBusType.Diy) {
                _drawlineIcon.FillResouceKey = BrushKeys.C4;
                CbasControl.SendActionInPage(28689, CbasBurying.Exposure, "画线", "展示");
            }
            // Registers this group for period linkage with other charts once it has loaded.
            LinkageManager.GetInstance().AddPeriodLinkChart(this);
        }

        void TipPopup_Closed() {
            // Stores "1" so the measure tooltip is recorded as already shown.
            _ownerWindow.QuotationPageConfig.SetValue("MeasureToolTipVisible", "1");
        }
        

        /// <summary>
        /// 周期页签变动时，调整其他控件的位置。
        /// </summary>
        private void OnPeriodSizeChanged(object sender, SizeChangedEventArgs e) {
            // Phase one sums the width taken by the other visible children of the middle panel,
            // leaving out the period panel and the combo tag. The multi-period mode tag counts a
            // fixed 77, and content controls count their text width plus 18.
            double width = 0;
            foreach (var item in _midPanel.Children) {
                var element = item as FrameworkElement;

                if (element != null && element.Visibility == Visibility.Visible) {
                    if (element != null && element != _periodPanel && element != _cmbPeriodTag) {
                        if (item == _multiPeriodModeTag) {
                            width += 77;
                            continue;
                        }
                        var control = element as ContentControl;
                        if (control != null && control.Content != null) {
                            var text = Helpers.MakeFormattedText(control.Content.ToString(), System.Windows.Media.Brushes.White, Privotec.UI.Theme.Fonts[FontKeys.Smaller]);
                            var p = text.Width + 18;
                            width += p;
                        }
                    }
                }
            }
            // Phase two walks the period tabs, each counted as 53 wide; from the first tab where
            // width + 106 reaches the panel width, that tab and all later ones are collapsed.
            // Example: panel 400, others 150: 256, 309 and 362 fit, so three tabs stay visible
            // (width 309), and 309 + 106 = 415 collapses the fourth onward.
            var needShowCmb = false;
            var showCmbPeriodList = new List<Period>();
            foreach (var item in _periodPanel.Children) {
                var tab = item as PrivotecTag;
                if (tab != null) {
                    // The flag latches, so once one tab overflows no later tab is shown again.
                    if (!needShowCmb && width + 106 >= _midPanel.ActualWidth) {
                        needShowCmb = true;
                    }
                    if (needShowCmb) {
                        tab.Visibility = Visibility.Collapsed;
                        // Every PrivotecTag in _periodPanel must carry a QuotationBarCommandInfo in
                        // Tag, otherwise this line throws.
                        var period = (tab.Tag as QuotationBarCommandInfo).period;
                        showCmbPeriodList.Add(period);
                    } else {
                        tab.Visibility = Visibility.Visible;
                        width += 53;
                    }
                }
            }
            // The combo tag appears only when at least one tab was collapsed.
            _cmbPeriodTag.Visibility = needShowCmb ? Visibility.Visible : Visibility.Collapsed;
            if (_originalPeriodItems != null) {
                if (needShowCmb) {
                    // The filter keeps the order of _originalPeriodItems and lists only the
                    // collapsed periods; with no overflow the combo gets the full list.
                    var p = _originalPeriodItems.Where(p => showCmbPeriodList.Contains(p.Period)).ToList();
                    _cmbPeriod.ItemsSource = p;
                } else {
                    _cmbPeriod.ItemsSource = _originalPeriodItems;
                }
            }

            // A null sender marks a direct call, which skips resetting the checked state.
            if (sender != null) {
                ResetPeriodChecked();
            }
        }

        #endregion

        #region 界面方法
        private void HandleTabBarCommand(object sender, RoutedEventArgs e) {
            PrivotecTag button = sender as PrivotecTag;
            if (button != null) {
                HadleQuotationBarCommamd(button);
            }
        }
        /// <summary>
        /// Stores the command per mode, then runs the selection change. _currentSelectTabItem is
        /// set before ChartTabBarSelectionChanged and _lastSelectTabItem after it, so during that
        /// call "last" still points at the previous tab.
        /// </summary>
        private void HadleQuotationBarCommamd(PrivotecTag button) {

            var command = button.Tag as QuotationBarCommandInfo;
            if (command != null) {
                if (ChartGroupType == ChartGroupBusType.Diy) {
                    _diySelectCommand = command;
                } else if (UseLocalSelected) {
                    _localSelectCommand = command;
                    SavePeriodMemory();
                } else {
                    QuotationInstance.instance.SetSelectedCommand(_ownerWindow.ID, command);
                }

                _currentSelectTabItem = button;
                // A period change driven by a shortcut key is treated like a mouse-over click.
                var isMouseOver = button.IsMouseOver || LinkageManager.GetInstance().IsShortKeyChangingPeriod;
                ChartTabBarSelectionChanged(command, isMouseOver);

                _lastSelectTabItem = button;
                // Picking a regular tab unchecks the overflow combo tag.
                _cmbPeriodTag.IsChecked = false;
                // Focus moves to the child group matching the command only when IsCheckSetFocus is
                // set.
                if (IsCheckSetFocus) {
                    if (command.command == QuotationBarCommand.CandleLine) {
                        _candleChartGroup.Focus();
                    }
                    if (command.command == QuotationBarCommand.TrendLine) {
                        _trendChartGroup.Focus();
                    }
                    if (command.command == QuotationBarCommand.TickLine) {
                        _tickChartGroup.Focus();
                    }
                }


                // C1 marks the selected tab; TabBarUnchecked restores C2.
                button.SetForegroundKey(BrushKeys.C1);
            }
        }

        private void TabBarUnchecked(object sender, RoutedEventArgs e) {
            PrivotecTag button = sender as PrivotecTag;
            if (button != null) {
                button.SetForegroundKey(BrushKeys.C2);
            }
        }

        /// <summary>
        /// Collects the checked periods from the shared checkbox list, whose Tag values are cast
        /// directly to Period. Each is written as "id|name," with a trailing comma, e.g. two
        /// periods give "id1|name1,id2|name2,". An empty selection falls back to the day period, so
        /// the stored value is never empty.
        /// </summary>
        private void Btn_ok_Click(object sender, RoutedEventArgs e) {
            List<Period> showList = new List<Period>();
            foreach (CheckBox item in MultiPageSettingInstance.instance.list_check_box) {
                if (item.IsChecked == true) {
                    showList.Add((Period)item.Tag);
                }
            }
            _morePeriodDropDownPopup.IsOpen = false;
            String period = string.Empty;
            foreach (var item in showList) {
                period += string.Format("{0}|{1},", item.Id(), item.name);
            }

            if (showList.Count == 0) {
                Period p = Periods.day;
                period += string.Format("{0}|{1},", p.Id(), p.name);
            }
            personal_center.instance.SetValue("periods/show_period", period);

            // The broadcast reaches ConsoleEvents_ApplyPeriod in every subscribed group, but only
            // visible ones reapply.
            AppService.ConsoleEvent.InvokeApplyPeriod();

            if (_mutilPeriodPage != null) {
                _mutilPeriodPage.ReloadPeriodCmb();
            }
        }

        /// <summary>
        /// ShowDialog blocks until the custom-period window closes, so the apply-period broadcast
        /// and combo reload always run afterwards, however the window was closed.
        /// </summary>
        private void Btn_diy_Click(object sender, RoutedEventArgs e) {
            PrivotecWindow window = new PrivotecWindow(true, false);
            window.Title = "自定义周期";
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.ResizeMode = ResizeMode.NoResize;
            CustomPeriodSetCtrol customPeriodSetCtrol = new CustomPeriodSetCtrol();
            window.Content = customPeriodSetCtrol;
            window.Owner = PrivotecWindow.GetParentWindow(this);
            window.SizeToContent = SizeToContent.WidthAndHeight;
            window.EnableEscapeQuit();
            window.EnableDragging();
            window.Loaded += CustomPeriodWindow_Loaded;
            window.Closed += CustomPeriodWindow_Closed;
            window.ShowDialog();

            AppService.ConsoleEvent.InvokeApplyPeriod();
            if (_mutilPeriodPage != null) {
                _mutilPeriodPage.ReloadPeriodCmb();
            }
        }

        /// <summary>
        /// Ignores changes while period changes are disallowed or when the selection was cleared.
        /// </summary>
        private void CmbPeriod_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (!_isAllowChangePeriod) {
                return;
            }
            if (_cmbPeriod.SelectedItem == null) {
                return;
            }
            // Marks the combo tag checked, and only acts further when the tag is visible, meaning
            // some tabs overflowed.
            _cmbPeriodTag.IsChecked = true;

            if (_cmbPeriodTag.Visibility == Visibility.Visible) {
                PeriodItem item = _cmbPeriod.SelectedItem as PeriodItem;
                if (item != null) {
                    QuotationBarCommandInfo command = new QuotationBarCommandInfo(item.Period.name, item.Command, item.Period);
                    if (ChartGroupType == ChartGroupBusType.Diy) {
                        _diySelectCommand = command;
                    } else if (UseLocalSelected) {
                        _localSelectCommand = command;
                        SavePeriodMemory();
                    } else {
                        QuotationInstance.instance.SetSelectedCommand(_ownerWindow.ID, command);
                    }
                    _currentSelectTabItem = _cmbPeriodTag;
                    // A change counts as user-driven when it comes from the combo's Selector or
                    // from a shortcut-key period change.
                    bool isSourcePeriodCombox = e.OriginalSource is Selector || LinkageManager.GetInstance().IsShortKeyChangingPeriod;
                    ChartTabBarSelectionChanged(command, isSourcePeriodCombox);
                    _lastSelectTabItem = _cmbPeriodTag;
                    CbasControl.SendActionInPage(25030, CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, "周期切换", command.period.name);
                }
            }
        }

        /// <summary>
        /// A press on the unchecked trend tag selects the trend tab and is marked handled, except
        /// in the rightmost 18 pixels. For a 100-wide combo, presses at X below 82 select the tab;
        /// the rest reach the combo box itself.
        /// </summary>
        private void CmbTrendTag_PreviewMouseDown(object sender, MouseButtonEventArgs e) {
            var pos = e.GetPosition(_trendComboBox);
            if (!(_trendTag.IsChecked == true) && pos.X < _trendComboBox.ActualWidth - 18 && pos.Y <= _trendComboBox.ActualHeight) {
                _trendTag.IsChecked = true;
                HadleQuotationBarCommamd(_trendTag);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Same hit rule as the trend tag: outside the rightmost 18 pixels an unchecked period tag
        /// is selected through ClickPeriodTag instead of the press reaching the combo.
        /// </summary>
        private void CmbPeriodTag_PreviewMouseDown(object sender, MouseButtonEventArgs e) {
            var pos = e.GetPosition(_cmbPeriod);
            if (!(_cmbPeriodTag.IsChecked == true) && pos.X < _cmbPeriod.ActualWidth - 18 && pos.Y <= _cmbPeriod.ActualHeight) {
                ClickPeriodTag();
                e.Handled = true;
            }
        }

        #endregion

    }
}
