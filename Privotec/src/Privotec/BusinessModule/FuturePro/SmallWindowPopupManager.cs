/*
 * Keeps one shared popup that shows a small intraday trend chart or a candle chart for a security,
 * with a period combo box laid over its top-left corner to switch between the two. A show request
 * waits 100 ms and goes on only if the same security is still wanted and the pointer hasn't left,
 * then places and opens the popup. Mouse enter and leave on the popup and on the owner window
 * toggle IsShow, and ClosePopup refuses to close while IsShow is true, so moving from the window
 * onto the popup keeps it open. The chosen period and the opened indicators are read from
 * SmallWindowConfigModel at construction and written back in Dispose, which runs on application
 * exit.
 */
using Flight.Sdk;
using Privotec.Core;
using Privotec.Interface;
using Privotec.Sdk;
using Privotec.Sdk.FuturePro;
using Privotec.Sdk.ModuleModel;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.Util;
using static Jalsavan.Sdk.AppService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Privotec.BusinessModule.FuturePro
{
    public sealed class SmallWindowPopupManager : IDisposable
    {
        /// <summary>
        /// AllowsTransparency is set so that the Opacity read from SmallWindowConfig and applied to
        /// the child border can take effect.
        /// </summary>
        private Popup _miniTrendPop = new Popup
        {
            AllowsTransparency = true,
            Width = 400,
            Height = 293,
        };
        /// <summary>
        /// Set from ConsoleEvent.ScalableDockContextMenuOpenStatus; while true, OnPopUpMouseLeave
        /// returns early and the popup is not closed.
        /// </summary>
        private bool popUpStayOpen = false; // 标志右键菜单是否展开

        private Widget _miniTrendChartGroup = null;
        private Widget _miniFuturesCandleChartGroup = null;

        /// <summary>
        /// The security of the latest show request; ShowPopUpWindow compares it after its delay to
        /// drop a request that a newer one replaced.
        /// </summary>
        private Security curSecurity = Security.BadSecurity;

        /// <summary>
        /// True while the popup is wanted, meaning a show was requested or the pointer is inside
        /// the popup. The mouse-leave handlers set it false, and ClosePopup does nothing while it
        /// is true.
        /// </summary>
        private bool IsShow = false;

        /// <summary>
        /// Stays true until the first show pushes _trendIndicators into the trend chart;
        /// SaveChartData skips the trend indicators while it is still true.
        /// </summary>
        private bool _isTrendFirstLoaded = true;

        private bool _isCandleFirstLoaded = true;

        /// <summary>
        /// Defaults to the trend period, may be replaced by the saved period in InitChartData, is
        /// updated on each combo selection and is saved by SaveChartData.
        /// </summary>
        private Period _period = Periods.trend;

        /// <summary>
        /// Default indicators for the candle chart; InitChartData replaces this set when the config
        /// holds a saved list.
        /// </summary>
        private HashSet<string> _candleIndicators = new HashSet<string>{
            Privotec.Sdk.IndicatorIds.CandleVolumeIndicatorId,
            Privotec.Sdk.IndicatorIds.CandleIndicatorId
        };
        private HashSet<string> _trendIndicators = new HashSet<string>{
            Privotec.Sdk.IndicatorIds.TrendVolumeIndicatorId,
            Privotec.Sdk.IndicatorIds.TrendAverageIndicatorId
        };

        private List<Widget> listAllWidget = new List<Widget>();

        private ComboBox _periodMenu = new ComboBox();

        private List<Period> _periodList = new List<Period>();

        private System.Windows.Window _parentWindow = null;
        public Window ParentWindow
        {
            get => _parentWindow;
            set
            {
                // Assigning the same window again returns here, so its handlers are not attached a
                // second time.
                if (_parentWindow == value)
                    return;
                _parentWindow = value;
                if (_parentWindow != null)
                {
                    _parentWindow.MouseLeave += OnParentWindowMouseLeave;
                    // Closing the window goes through ClosePopup, which leaves the popup open if
                    // IsShow is still true.
                    _parentWindow.Closed += (s, e) =>
                    {
                        ClosePopup();
                    };
                }
            }
        }

        /// <summary>
        /// 讯息窗口关闭时发生
        /// </summary>
        public event Action PopupClosed;

        /// <summary>
        ///  标志是否加载组合框
        /// </summary>
        bool isLoadPeriodCmb = false;

        /// <summary>
        /// One width, 60, shared by the combo box and the empty title width given to both charts,
        /// so the combo laid over the title and the title agree.
        /// </summary>
        private double _periodCmbWidth = 60;

        #region 单例模式
        /// <summary>
        /// InitChartData runs before InitPopup builds the charts, and both run before any show, so
        /// the saved period and indicator sets are in place for the first ShowPopup.
        /// </summary>
        private SmallWindowPopupManager()
        {
            BindEvent();
            InitChartData();
            InitPopup();
        }

        private static object lockObj = new();

        private static SmallWindowPopupManager _instance = null;
        /// <summary>
        /// Double-checked locking: the lock is taken only while no instance exists, and the second
        /// null check keeps two racing threads from both constructing. A construction failure, such
        /// as the InvalidCastException thrown when a chart can't be made, propagates out of this
        /// getter.
        /// </summary>
        public static SmallWindowPopupManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (lockObj)
                    {
                        if (_instance == null)
                        {
                            _instance = new SmallWindowPopupManager();
                        }
                    }
                }
                return _instance;
            }
        }


        #endregion


        #region 公共方法

        public void ShowPopup(Security security, FrameworkElement control, Window parentWindow)
        {
            ShowPopUpWindow(security, control, parentWindow);
        }

        public void ShowPopupWithoutOwnerWindow(Security security, FrameworkElement control)
        {
            ShowPopUpWindow(security, control, null);
        }

        /// <summary>
        /// async void, so every exception is caught and logged here rather than escaping to the
        /// caller.
        /// </summary>
        private async void ShowPopUpWindow(Security security, FrameworkElement control, Window parentWindow)
        {
            try
            {
                IsShow = true;
                curSecurity = security;
                // Debounce: during this 100 ms another call may change curSecurity, or a mouse
                // leave may clear IsShow; the check below then drops this request. For example,
                // hovering A and then B within 100 ms opens only B's chart.
                await Task.Delay(100);
                // This return leaves the method entirely, so the IsOpen step after the catch is
                // skipped as well.
                if (control == null || !curSecurity.Equals(security) || !IsShow || _miniFuturesCandleChartGroup == null || _miniTrendChartGroup == null)
                    return;
                if (_miniFuturesCandleChartGroup is ISecuritySettable miniFuturesCandle)
                    miniFuturesCandle.security = security;
                if (_miniTrendChartGroup is ISecuritySettable miniTrend)
                    miniTrend.security = security;

                ParentWindow = parentWindow;

                if (ParentWindow != null)
                {
                    // Only the Y of the control's top-left, in window coordinates, is used, so the
                    // popup lines up vertically with the control while being placed beside the
                    // whole window.
                    var pt = control.TranslatePoint(new System.Windows.Point(0, 0), ParentWindow);
                    _miniTrendPop.VerticalOffset = pt.Y;
                    _miniTrendPop.PlacementTarget = ParentWindow;
                }
                else
                {
                    // Without an owner window the popup is placed against the control itself, with
                    // no vertical shift, and opens to its right.
                    _miniTrendPop.PlacementTarget = control;
                    _miniTrendPop.VerticalOffset = 0;
                }


                (_miniTrendChartGroup as IRefactoryChartGroup)?.OuterSetIndicatorPanelVisible(true, false);

                if (_miniTrendChartGroup is IChartGroupForMultiChart trend)
                {
                    trend.SetTitleEmptyWidth(_periodCmbWidth, true);
                    trend.ShowSimpleTrendTitle = true;
                }



                if (ParentWindow != null)
                    _miniTrendPop.Placement = PlacementMode.Left;
                else
                    _miniTrendPop.Placement = PlacementMode.Right;

                _periodMenu.Visibility = Visibility.Visible;

                // If the config value does not parse as a double, the current opacity is left as
                // it is.
                if (double.TryParse(SmallWindowConfig.Instance.GetValue(ConfigureKeys.Opacity), out var opacity))
                    _miniTrendPop.Child.Opacity = opacity;

                // The combo box is rebuilt on each show because which second periods are offered
                // depends on the security's market.
                ReloadPeriodCmb(security);

                // The saved or default indicator set is applied only on the first show; later
                // shows keep whatever the user opened since.
                if (_isTrendFirstLoaded && _miniTrendChartGroup is IRefactoryChartGroup miniGroup)
                {
                    miniGroup.OpenedIndicatorKeys = _trendIndicators;
                    _isTrendFirstLoaded = false;
                }
                if (_isCandleFirstLoaded && _miniFuturesCandleChartGroup is IRefactoryChartGroup futuresGroup)
                {
                    futuresGroup.OpenedIndicatorKeys = _candleIndicators;
                    _isCandleFirstLoaded = false;
                }

            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "SmallWindowPopupManager.ShowPopUpWindow");
            }
            // Also reached after a logged exception, so the popup still opens if IsShow is true.
            if (IsShow)
                _miniTrendPop.IsOpen = true;
        }

        private void SaveChartData()
        {
            // The period is written on every save, whether or not it changed.
            ConfigAccessor.SetProperty<SmallWindowConfigModel, PopupPeriod>(s => s.PopupPeriod, new PopupPeriod
            {
                PeriodInfo = new PeriodInfo
                {
                    Id = _period.Id(),
                    Name = _period.name
                }
            });

            // Indicators are saved only if the chart was shown at least once, since before that
            // its opened set is still the empty one given at creation.
            if (_miniTrendChartGroup is IRefactoryChartGroup trendInsideElements
            && !_isTrendFirstLoaded)
            {
                var indicators = trendInsideElements.GetShowIndicators();
                if (!indicators.Equals(_trendIndicators))
                {
                    var popupIndicators = new PopupIndicators
                    {
                        Array = new ArrayOfString
                        {
                            Strings = indicators.ToList()
                        }
                    };
                    ConfigAccessor.SetProperty<SmallWindowConfigModel, PopupIndicators>(s => s.PopupTrendIndicators, popupIndicators);
                }
            }

            if (_miniFuturesCandleChartGroup is IRefactoryChartGroup cadleInsideElements
                && !_isCandleFirstLoaded)
            {
                var indicators = cadleInsideElements.GetShowIndicators();
                if (!indicators.Equals(_candleIndicators))
                {
                    var popupIndicators = new PopupIndicators
                    {
                        Array = new ArrayOfString
                        {
                            Strings = indicators.ToList()
                        }
                    };
                    ConfigAccessor.SetProperty<SmallWindowConfigModel, PopupIndicators>(s => s.PopupCadleIndicators, popupIndicators);
                }
            }
        }

        private void InitChartData()
        {
            // Each missing config entry leaves the matching field at its default: the trend period
            // and the two built-in indicator sets.
            var popupPeriod = ConfigAccessor.GetProperty<SmallWindowConfigModel, PopupPeriod>(s => s.PopupPeriod);
            if (popupPeriod?.PeriodInfo != null)
            {
                _period = new Period(popupPeriod.PeriodInfo.Id, popupPeriod.PeriodInfo.Name);
            }

            var trendIndicators = ConfigAccessor.GetProperty<SmallWindowConfigModel, PopupIndicators>(s => s.PopupTrendIndicators);
            if (trendIndicators?.Array?.Strings != null)
            {
                _trendIndicators = trendIndicators.Array.Strings.ToHashSet();
            }
            var cadleIndicators = ConfigAccessor.GetProperty<SmallWindowConfigModel, PopupIndicators>(s => s.PopupCadleIndicators);
            if (cadleIndicators?.Array?.Strings != null)
            {
                _candleIndicators = cadleIndicators.Array.Strings.ToHashSet();
            }
        }

        public void ClosePopup()
        {
            // Closes only when the popup is open and nothing wants it shown; re-entering the popup
            // during a pending close sets IsShow and cancels it.
            if (!IsPopupOpened() || IsShow)
                return;
            _miniTrendPop.IsOpen = false;
        }
        #endregion

        #region 组合选择框的方法
        private void PeriodMenu_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignored while ReloadPeriodCmb rebuilds the items, so clearing and refilling the list
            // does not swap charts.
            if (isLoadPeriodCmb || _miniTrendChartGroup == null ||
                _miniFuturesCandleChartGroup == null)
                return;
            var period = ((sender as ComboBox)?.SelectedItem as ComboBoxItem)?.Tag as Period;
            if (period != null)
            {
                if (period == Periods.trend)
                {
                    _miniTrendChartGroup.Visibility = Visibility.Visible;
                    _miniFuturesCandleChartGroup.Visibility = Visibility.Collapsed;
                }
                else
                {
                    _miniTrendChartGroup.Visibility = Visibility.Collapsed;
                    _miniFuturesCandleChartGroup.Visibility = Visibility.Visible;
                    // Any period other than trend shows the candle chart and gives it the chosen
                    // period.
                    if (_miniFuturesCandleChartGroup is IRefactoryChartGroup candle)
                        candle.module_period = period;
                }
                _period = period;
            }
        }

        private void PeriodMenu_DropDownClosed(object sender, EventArgs e)
        {
            if (_miniTrendChartGroup == null ||
                _miniFuturesCandleChartGroup == null)
                return;
            var item = (sender as ComboBox)?.SelectedItem as ComboBoxItem;
            if (item != null)
            {
                // After the drop-down closes, focus goes to whichever chart matches the selected
                // period.
                if (item.Tag as Period == Periods.trend)
                {
                    _miniTrendChartGroup.Focus();
                    return;
                }
                _miniFuturesCandleChartGroup.Focus();
            }
        }

        #endregion

        #region 私有方法
        private void BindEvent()
        {
            // Tracks whether the dock context menu is open, so that a menu opened from the popup
            // does not close it through mouse leave.
            ConsoleEvent.ScalableDockContextMenuOpenStatus += (e =>
            {
                popUpStayOpen = e;
            });
            // Application exit triggers Dispose, which saves the period and indicators;
            // Application.Current must exist when the first instance is built.
            Application.Current.Exit += (s, e) =>
            {
                Dispose();
            };
        }

        private void InitPopup()
        {
            initTrendCandleChartGroup();
            // Both charts and the combo share one Grid cell and overlap; visibility decides which
            // chart shows, and the candle chart starts collapsed.
            var minitrendGrid = new Grid();
            if (_miniTrendChartGroup != null)
                minitrendGrid.AddChild(_miniTrendChartGroup);
            if (_miniFuturesCandleChartGroup != null)
                minitrendGrid.AddChild(_miniFuturesCandleChartGroup);
            minitrendGrid.AddChild(_periodMenu);
            // A ZIndex of 100 keeps the combo above both charts.
            Panel.SetZIndex(_periodMenu, 100);
            Border border = new Border();
            border.SetBackgroundKey(BrushKeys.F1);
            border.SetBorderBrushKey(BrushKeys.Blue4);
            border.BorderThickness = new Thickness(1);
            border.Child = minitrendGrid;
            _miniTrendPop.Child = border;
            // StaysOpen is true, so clicks outside do not close the popup; closing is driven only
            // by the mouse-leave handlers and ClosePopup.
            _miniTrendPop.StaysOpen = true;
            _miniTrendPop.Placement = PlacementMode.Left;
            _miniTrendPop.MouseEnter += OnPopUpMouseEnter;
            _miniTrendPop.MouseLeave += OnPopUpMouseLeave;
            // Relays every close of the popup to PopupClosed subscribers.
            _miniTrendPop.Closed += (sender, e) =>
            {
                PopupClosed?.Invoke();
            };
        }

        private void initTrendCandleChartGroup()
        {
            if (_miniTrendChartGroup == null)
            {
                // The chart is made through ModuleHost; a null agent or a result that is not a
                // Widget ends in the InvalidCastException below.
                var chart = ModuleHost.CreateObject(WidgetKeys.RefactoryChartGroup) as IChartGroupAgent;
                _miniTrendChartGroup = chart?.MakeChartGroup(ChartFamily.trend) as Widget;
                if (_miniTrendChartGroup == null)
                {
                    throw new InvalidCastException();
                }
                _miniTrendChartGroup.CastGroup = WidgetGroups.InLayout;

                if (_miniTrendChartGroup is IRefactoryChartGroup rTrend)
                {
                    rTrend.IsShowMainChartBtn = false;
                    rTrend.IsShowIndicatorListBtn = false;
                    rTrend.IsShowIndicatorSetBtn = false;
                    // Limits the trend chart to these six indicators; the opened set starts empty
                    // and is filled on the first show.
                    rTrend.AllIndicatorKeys = new HashSet<string>
                    {
                        IndicatorIds.TrendVolumeIndicatorId,
                        IndicatorIds.TrendFutureQZXVolumeIndicatorId,
                        IndicatorIds.TrendMacdIndicatorId,
                        IndicatorIds.TrendKdjIndicatorId,
                        IndicatorIds.TrendRsiIndicatorId,
                        IndicatorIds.TrendAverageIndicatorId
                    };
                    rTrend.is_have_cross_line = true;
                    rTrend.IsLoadIndicatorsBySecurity = true;
                    rTrend.OpenedIndicatorKeys = new HashSet<string>();
                    rTrend.InitializeLayout();
                }

                if (_miniTrendChartGroup is ITrendChartGroupSettable setter)
                {
                    setter.IsSupportMultipleTrend = false;
                }

                // Called with an empty component type list, unlike the candle chart, which is
                // given four types.
                if (_miniTrendChartGroup is IChartRegisterable rRegistTrend)
                {
                    var enabledComponentTypes = new List<ComponentType>();
                    var enabledCoreComponents = new List<IChartFunction>();

                    var trendComponent = ModuleHost.CreateObject(WidgetKeys.RefactoryComponent) as IComponentAgent;
                    trendComponent?.InitFunctionByComponentType(ChartFamily.trend,
                        enabledComponentTypes, ref enabledCoreComponents);
                    if (trendComponent != null)
                        trendComponent.RegisterFunctionByComponentType(rRegistTrend, enabledCoreComponents);
                }
                listAllWidget.Add(_miniTrendChartGroup);
            }

            if (_miniFuturesCandleChartGroup == null)
            {
                var chart = ModuleHost.CreateObject(WidgetKeys.RefactoryChartGroup) as IChartGroupAgent;
                _miniFuturesCandleChartGroup = chart?.MakeChartGroup(ChartFamily.workspace) as Widget;
                if (_miniFuturesCandleChartGroup == null)
                {
                    throw new InvalidCastException();
                }
                if (_miniFuturesCandleChartGroup is IRefactoryChartGroup rCandle)
                {
                    rCandle.is_have_cross_line = true;
                    rCandle.IsMainIndicatorSettingEnable = false;
                    rCandle.InitializeLayout();
                    rCandle.IsShowMainChartBtn = false;
                    rCandle.IsShowIndicatorListBtn = false;
                    rCandle.IsShowIndicatorSetBtn = false;
                    rCandle.AllIndicatorKeys = new HashSet<string>
                    {
                        IndicatorIds.CandleVolumeIndicatorId,
                        IndicatorIds.CandleIndicatorId
                    };
                    rCandle.IsShowIndicatorManage = false;
                    rCandle.IsLoadIndicatorsBySecurity = true;
                    rCandle.OpenedIndicatorKeys = new HashSet<string>();
                    // The candle chart starts at sixty minutes until a period is chosen in the
                    // combo.
                    rCandle.module_period = Periods.sixty_min;
                }
                if (_miniFuturesCandleChartGroup is IChartGroupForMultiChart rFutures)
                {
                    rFutures.SetTitleEmptyWidth(_periodCmbWidth, true);
                    rFutures.ShowSimpleCandleTitle = true;
                }

                _miniFuturesCandleChartGroup.CastGroup = WidgetGroups.InLayout;
                _miniFuturesCandleChartGroup.Visibility = Visibility.Collapsed;

                if (_miniFuturesCandleChartGroup is IChartRegisterable rCandleRegist)
                {
                    var futuresComponent = ModuleHost.CreateObject(WidgetKeys.RefactoryComponent) as IComponentAgent;
                    var enabledCoreComponents = new List<IChartFunction>();
                    // Only these four component types are enabled for the candle chart.
                    var enabledComponentTypes = new List<ComponentType>
                    {
                        ComponentType.crosshair,
                        ComponentType.option_indicator_setter,
                        ComponentType.future_indicator_switcher,
                        ComponentType.fushing_ten
                    };
                    futuresComponent?.InitFunctionByComponentType(ChartFamily.workspace,
                        enabledComponentTypes, ref enabledCoreComponents);
                    if (futuresComponent != null)
                        futuresComponent.RegisterFunctionByComponentType(rCandleRegist, enabledCoreComponents);
                }
                listAllWidget.Add(_miniFuturesCandleChartGroup);
            }
            InitCombox();
        }

        private async void OnParentWindowMouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                // IsShow is cleared at once; if the pointer enters the popup within the next 120
                // ms, OnPopUpMouseEnter sets it back and ClosePopup then does nothing.
                IsShow = false;
                await Task.Delay(120);
                ClosePopup();
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "SmallWindowPopupManager.ClosePopup");
            }
        }

        private void OnPopUpMouseLeave(object sender, MouseEventArgs e)
        {
            IsShow = false;
            if (popUpStayOpen) return; // 如果右键菜单展开，则不处理鼠标离开事件
            // Leaving the popup back into the owner window keeps it open; leaving that window
            // later closes it through OnParentWindowMouseLeave.
            if (ParentWindow != null && ParentWindow.IsMouseOver)
                return;
            ClosePopup();
        }

        private void OnPopUpMouseEnter(object sender, MouseEventArgs e)
        {
            // Marks the popup as wanted, which blocks a pending close.
            IsShow = true;
        }

        public bool IsPopupOpened()
        {
            if (_miniTrendPop != null && _miniTrendPop.IsOpen)
                return true;
            return false;
        }

        #endregion

        #region 初始化组合选择框

        private void InitCombox()
        {
            _periodMenu.VerticalAlignment = VerticalAlignment.Top;
            _periodMenu.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            _periodMenu.Width = _periodCmbWidth;
            // Top-left alignment and title-bar height place the combo over the chart's title bar.
            _periodMenu.Height = ChartHelpers.TitleBarHeight;
            _periodMenu.SetFontSizeKey("FontSize.Smaller");
            _periodMenu.VerticalContentAlignment = VerticalAlignment.Center;
            _periodMenu.SelectionChanged += PeriodMenu_SelectionChanged;
            _periodMenu.DropDownClosed += PeriodMenu_DropDownClosed;
            _periodMenu.SetComboBoxAutoScroll();
        }

        public void ReloadPeriodCmb(Security security)
        {
            // Set before the items are cleared so that the resulting SelectionChanged events are
            // ignored.
            isLoadPeriodCmb = true;
            LoadPeriods();
            var isSupportSecond = security.Market.IsSupportSecondPeriod();
            Period period = Periods.trend;
            // Keeps the current period unless it is a second period and the market does not
            // support seconds. For example, a 30-second period on a market without second periods
            // falls back to trend; a 5-minute period is kept in either case.
            if (_period != null
              && !(_period.IsSecond && !(isSupportSecond && _period.IsSecond)))
            {
                period = _period;
            }

            _periodMenu.Items.Clear();
            InitComboBoxItem(security);
            isLoadPeriodCmb = false;
            // Runs after the flag is cleared, so the selection fires PeriodMenu_SelectionChanged
            // and sets which chart is visible.
            SetComboBoxPeriod(period);
        }

        private void SetComboBoxPeriod(Period period)
        {
            // If no item matches the period, nothing is selected and the chart visibility is left
            // as it was.
            foreach (var item in _periodMenu.Items)
            {
                var comboBoxItem = item as ComboBoxItem;
                if (comboBoxItem?.Tag as Period == period)
                {
                    _periodMenu.SelectedItem = item;
                }
            }
        }

        private void LoadPeriods()
        {
            var periods = Helpers.GetAllPeiods();
            // Tick is never offered; trend is put first if the sorted list lacks it.
            periods.Remove(Periods.tick);
            _periodList = Helpers.SortListPeriod(periods);
            var i = _periodList.IndexOf(Periods.trend);
            if (i < 0)
            {
                _periodList.Insert(0, Periods.trend);
            }
        }

        private void InitComboBoxItem(Security security)
        {
            var isSupportSecond = security.Market.IsSupportSecondPeriod();
            foreach (var period in _periodList)
            {
                // Second periods are listed only for markets that support them, matching the
                // fallback rule in ReloadPeriodCmb.
                if (!isSupportSecond && period.IsSecond)
                    continue;
                if (period == Periods.trend)
                {
                    // The trend entry gets the fixed label 分时; every other period shows its
                    // ToString text.
                    var comboBoxItem = new ComboBoxItem
                    {
                        Tag = period,
                        Content = "分时",
                        Focusable = false,
                        IsTabStop = false
                    };
                    _periodMenu.Items.Add(comboBoxItem);
                    continue;
                }
                var comboBoxItem1 = new ComboBoxItem
                {
                    Tag = period,
                    Content = period.ToString(),
                    Focusable = false,
                    IsTabStop = false
                };
                _periodMenu.Items.Add(comboBoxItem1);
            }
        }

        #endregion
        public void Dispose()
        {
            // Saving is the only work done here; the popup and charts are left as they are.
            SaveChartData();
        }
    }

}
