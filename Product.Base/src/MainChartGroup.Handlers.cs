/*
 * Event handlers and helpers for the main chart group's period bar: the period tabs, the
 * more-periods popup, the multi-period layout, F10, chart linkage and the multi-day trend
 * drop-down. The selected period command is kept in one of three places, chosen by group type: the
 * DIY field, the local field with persisted memory, or the per-window store in QuotationInstance.
 * ClickPeriodTag writes to that place and SetDefaultCommand reads from it. The candle chart group
 * is built lazily and only once. The trend drop-down is kept in step with TrendConfigManager: user
 * picks are saved there, and broadcast changes are applied back with the selection handler
 * detached so they are not saved again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privotec.Sdk;
using Privotec.Sdk.ModuleModel;
using Privotec.Util;
using System.Windows.Threading;
using Jalsavan.Sdk;
using Privotec.CompositeControl;
using System.Windows.Controls;
using Privotec.Interface;
using Privotec.Api.Quotes;
using Privotec.Core;
using System.Windows;
using Privotec.UI.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Privotec.BusinessModule;
using Privotec.Cbas;
using Privotec.UI;
using Privotec.UI.StandardWindows;
using Flight.Base;
using Privotec.Sdk.QuoteReplay;
using Privotec.Interface.Rpc;
using Flight.API;

namespace Product.Base
{
    public partial class MainChartGroup : Widget, ISecuritySettable, IMainChartGroupParamter, IMainChartGroupPageInteractive, IChartGroupMouseOver, IDiyConfig, IDiyMenuItemSettable, IHotKeyboardGlobal, IChartPeriodLinkage
    {
        /// <summary>
        /// Builds a command from the selected combo period and stores it in the same place
        /// SetDefaultCommand reads for this group type, then reports the tab change.
        /// </summary>
        private void ClickPeriodTag()
        {
            _cmbPeriodTag.IsChecked = true;
            PeriodItem pItem = _cmbPeriod.SelectedItem as PeriodItem;
            if (pItem != null)
            {
                QuotationBarCommandInfo qbci = new QuotationBarCommandInfo(pItem.Period.name, pItem.Command, pItem.Period);
                if (ChartGroupType == ChartGroupBusType.DiyGroup)
                {
                    _diySelectCommand = qbci;
                }
                else if (UseLocalSelected)
                {
                    _localSelectCommand = qbci;
                    SavePeriodMemory();
                }
                else
                {
                    QuotationInstance.instance.SetSelectedCommand(_ownerWindow.ID, qbci);
                }
                // _currentSelectTabItem is set before ChartTabBarSelectionChanged and
                // _lastSelectTabItem only after it, so during that call the last tab still holds
                // the previously selected tab.
                this._currentSelectTabItem = _cmbPeriodTag;
                // The change counts as user-made when the pointer is over the tag or when the
                // linkage manager reports that a shortcut key is changing the period.
                bool bByUser = _cmbPeriodTag.IsMouseOver || LinkageManager.GetInstance().IsShortKeyChangingPeriod;
                ChartTabBarSelectionChanged(qbci, bByUser);
                this._lastSelectTabItem = _cmbPeriodTag;
            }
        }

        /// <summary>
        /// The pattern match returns early when the TextBlock's parent is not a Split_Button; the
        /// tracking action is sent only when the button is not already selected.
        /// </summary>
        private void MultiPeriodTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!(((sender as TextBlock).Parent as Split_Button) is Split_Button splitBtn))
            {
                return;
            }

            if (splitBtn.is_selected == false)
            {
                CbasControl.SendActionInPage(24921, CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new string[] { "多周期图" });
            }
        }

        /// <summary>
        /// Creates the multi-period page on first use and opens the layout selector only after that
        /// page has loaded; on later clicks the selector opens at once.
        /// </summary>
        private void MultiPeriodDropBtn_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_mutilPeriodPage == null)
            {
                InitMultiPeriodPage();
                // OnMultiPeriodPageLoaded removes itself from Loaded, so this deferred open runs
                // only once.
                _mutilPeriodPage.Loaded += OnMultiPeriodPageLoaded;
            }
            else
            {
                OpenMultiPeriodLaySelector();
            }
            // Marks the press as handled so no other handler for this button processes it.
            e.Handled = true;
        }

        /// <summary>
        /// Applies the chosen row and column counts to the multi-period page, switches to
        /// multi-period mode and closes the layout popup.
        /// </summary>
        private void _multiPeriodLayout_layoutchanged(object sender, EventArgs e)
        {
            _mutilPeriodPage.SetColumnRow(_multiPeriodLayout.layout.row, _multiPeriodLayout.layout.col);
            _multiPeriodModeTag.IsChecked = true;
            _multiPeriodPop.IsOpen = false;
        }

        /// <summary>
        /// A System.Timers timer may raise Elapsed on a thread-pool thread, so the popup property
        /// is set through the Dispatcher; the timer is then stopped, which makes this a one-shot
        /// action.
        /// </summary>
        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() => { _multiPeriodPop.StaysOpen = false; }));
            _multiTimer.Stop();
        }

        /// <summary>
        /// Removes both window handlers when the custom-period window closes, so the closed window
        /// keeps no references to this group.
        /// </summary>
        private void CustomPeriodWindow_Closed(object sender, EventArgs e)
        {
            (sender as PrivotecWindow).Closed -= CustomPeriodWindow_Closed;
            (sender as PrivotecWindow).Loaded -= CustomPeriodWindow_Loaded;
        }

        /// <summary>
        /// Styles the custom-period window once it has loaded: no caption border, no resizing, and
        /// no minimize or maximize buttons.
        /// </summary>
        private void CustomPeriodWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            PrivotecWindow customPeriodWindow = sender as PrivotecWindow;
            customPeriodWindow.CaptionBar.BorderThickness = ThickNessHelper.zero;
            customPeriodWindow.ResizeMode = ResizeMode.NoResize;
            customPeriodWindow.SetTitleContent("自定义周期");
            customPeriodWindow.MinimizeButton.Visibility = Visibility.Collapsed;
            customPeriodWindow.MaximizeButton.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// During quote replay, a tip that closes itself after 3 seconds is shown and the drop-down
        /// stays closed.
        /// </summary>
        private void MorePeriodTag_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            //回放出现周期切换时提示修改无效
            if (QuoteReplayManager.GetCurrentWindowReplayStatus(_ownerWindow.ID))
            {
                MessageTipWindowViewModel MessageTipWindowViewModel = new Privotec.UI.StandardWindows.MessageTipWindowViewModel() { Title = "回放中暂不支持修改周期", DurationTime = 3, IsAutoClose = true };
                Window window = new MessageTipWindow(MessageTipWindowType.TipReminder, MessageTipWindowViewModel)
                {
                    Owner = _ownerWindow,
                };
                window.Show();
                e.Handled = true;
                _morePeriodTag.IsChecked = false;
                return;
            }
            // The combo period tag is unchecked and the list is reset before the popup opens, so
            // the list starts fresh each time.
            _cmbPeriodTag.IsChecked = false;
            ResetMoreperiodListBox(_morePeriodSelector);
            // StaysOpen is false, so a click outside the popup closes it.
            _morePeriodDropDownPopup.StaysOpen = false;
            _morePeriodDropDownPopup.IsOpen = true;
            e.Handled = true;
            // The tag is unchecked on both paths, so it acts as a button that opens the popup and
            // is never left in a selected state.
            _morePeriodTag.IsChecked = false;
        }

        /// <summary>
        /// When the group becomes visible, the periods are reapplied and the side buttons and
        /// full-screen state are restored from the saved layout value; when it is hidden, the
        /// more-periods popup is closed.
        /// </summary>
        private void HandleIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue == true)
            {
                ApplyPeriods();
                // The saved value is checked by substring, so one string can mark several buttons
                // as collapsed at once.
                string collapsed_button = personal_center.instance.GetLayoutValue(QuotationLayoutKeys.SHSZ, "collapsed_button");
                if (_rightButton != null)
                {
                    if (collapsed_button.Contains("quotation_page_right_button"))
                    {
                        _rightButton.SwitchToGeometry(_ImageLeft);
                    }
                    else
                    {
                        _rightButton.SwitchToGeometry(_ImageRight);
                    }
                }
                if (_leftButton != null)
                {
                    if (collapsed_button.Contains("quotation_page_left_button"))
                    {
                        _leftButton.SwitchToGeometry(_ImageRight);
                    }
                    else
                    {
                        _leftButton.SwitchToGeometry(_ImageLeft);
                    }
                }
                // Full-screen state is changed only when both side buttons exist.
                if (_leftButton != null && _rightButton != null)
                {
                    if (collapsed_button.Contains("quotation_page_full_screen"))
                    {
                        this.FullScreen();
                    }
                    else
                        this.UnFullScreen();
                }
            }
            else
            {
                _morePeriodDropDownPopup.IsOpen = false;
            }
        }

        /// <summary>
        /// Reads the period command from the same place ClickPeriodTag writes for this group type.
        /// If none is found, it falls back to day line when IsCandleDefault is set and to
        /// time-sharing otherwise, and stores that default back.
        /// </summary>
        private void SetDefaultCommand()
        {
            QuotationBarCommandInfo qbci = null;
            if (ChartGroupType == ChartGroupBusType.DiyGroup)
            {
                qbci = _diySelectCommand;
            }
            else if (UseLocalSelected)
            {
                if (LocalSelectedNeedSave)
                {
                    _localSelectCommand = GetPeriodMemory();
                }
                qbci = _localSelectCommand;
            }
            else
            {
                qbci = QuotationInstance.instance.GetSelectCommand(_ownerWindow.ID);
            }

            // In the local case, when LocalSelectedNeedSave is set, the value read from
            // GetPeriodMemory is used, and a null from it also leads to this default.
            if (qbci == null)
            {
                if (IsCandleDefault)
                    qbci = new QuotationBarCommandInfo("日线", QuotationBarCommand.DayLine, Periods.day);
                else
                    qbci = new QuotationBarCommandInfo("分时", QuotationBarCommand.TimeSharing, new Period(1, "分时"));
                // The default is written to the same place it was looked up in, so the next call
                // finds it and does not rebuild it.
                if (ChartGroupType == ChartGroupBusType.DiyGroup)
                {
                    _diySelectCommand = qbci;
                    return;
                }
                else if (UseLocalSelected)
                {
                    _localSelectCommand = qbci;
                    SavePeriodMemory();
                    return;
                }
                else
                {
                    QuotationInstance.instance.SetSelectedCommand(_ownerWindow.ID, qbci);
                }
            }
        }

        /// <summary>
        /// The icon colour comes from the flight cache service's condition-set state, not from the
        /// isOpen argument.
        /// </summary>
        private void ConsoleEvents_NotifyTradeLine(bool isOpen)
        {
            var fcs = Jalsavan.Sdk.AppService.GetService<IFlightCacheService>();
            if (fcs.GetIsOpenCongditionSet())
            {
                _tradeLineIcon.FillResouceKey = BrushKeys.C4;
            }
            else
            {
                _tradeLineIcon.FillResouceKey = BrushKeys.C2;
            }
        }

        /// <summary>
        /// Forwards the trend chart's visibility change to TrendIsVisibleChanged, if anything has
        /// subscribed to it.
        /// </summary>
        private void _trendChartGroup_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (TrendIsVisibleChanged != null)
            {
                TrendIsVisibleChanged(sender, e);
            }
        }

        /// <summary>
        /// Forwards the candle chart's visibility change to CandleIsVisibleChanged, if anything has
        /// subscribed to it.
        /// </summary>
        private void _candleChartGroup_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (CandleIsVisibleChanged != null)
            {
                CandleIsVisibleChanged(sender, e);
            }
        }

        /// <summary>
        /// Acts only on a double click; single clicks pass through untouched.
        /// </summary>
        private void _trendChartGroup_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2 && _trendChartGroup != null)
            {
                // A double click outside the main chart area, such as on a sub-chart, is ignored.
                if ((_trendChartGroup as IRefactoryChartGroup).IsOutOfMainChartRange(Mouse.GetPosition(_trendChartGroup)))
                {
                    return;
                }
                if (IsTrendDoubleClickJump)
                {
                    FuturesPageHelper.MiniTrendChartGroup_MouseLeftButtonDown(sender, e);
                }
                else
                {
                    ChangePage("CANDLE");
                }
            }
        }

        /// <summary>
        /// Linkage from a sub-page path only applies to Quotation groups. The trend and tick keys
        /// map to their bar commands; any other key is handled as a period tag key.
        /// </summary>
        private void Command_binding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            sub_page_path_args pathArgs = e.Parameter as sub_page_path_args;
            if (pathArgs != null)
            {
                //只有【分时图型】才需要进行联动
                if (ChartGroupType == ChartGroupBusType.Quotation)
                {
                    if (pathArgs.primary_key.Equals(Periods.trend.Key))
                    {
                        SetSelItemByCommand(QuotationBarCommand.TimeSharing);
                        return;
                    }
                    else if (pathArgs.primary_key.Equals(Periods.tick.Key))
                    {
                        SetSelItemByCommand(QuotationBarCommand.RealTickCommand);
                        return;
                    }
                    else
                    {
                        ChangePeriodTagByKey(pathArgs.primary_key);
                    }
                }
            }
        }

        /// <summary>
        /// Gives keyboard focus to the first visible chart group, in this order: candle, trend,
        /// tick. If none is visible, nothing gets focus.
        /// </summary>
        private void SetChartFocusExcuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (_candleChartGroup != null && _candleChartGroup.IsVisible)
            {
                _candleChartGroup.Focus();
                return;
            }

            if (_trendChartGroup != null && _trendChartGroup.IsVisible)
            {
                _trendChartGroup.Focus();
                return;
            }

            if (_tickChartGroup != null && _tickChartGroup.IsVisible)
            {
                _tickChartGroup.Focus();
            }
        }

        private void OnF10UrlChange(object sender, ExecutedRoutedEventArgs e)
        {
            // The work is queued at Background priority, so it runs after pending higher-priority
            // dispatcher work.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
            {
                // The F10 tag is checked even when the key is empty and nothing else happens.
                _f10Tag.IsChecked = true;
                string key = e.Parameter as string;
                if (String.IsNullOrEmpty(key))
                {
                    return;
                }
                // A key containing ".html" is treated as a URL to navigate to; any other non-empty
                // key makes the page take the current security instead.
                if (key.Contains(".html"))
                {
                    _f10Page.NavigateUrl = key;
                }
                else
                {
                    _f10Page.security = security;
                }
            }));
        }

        private void OnMultiPeriodPageLoaded(object sender, RoutedEventArgs e)
        {
            _mutilPeriodPage.Loaded -= OnMultiPeriodPageLoaded;
            OpenMultiPeriodLaySelector();
        }

        /// <summary>
        /// The linkage popup is created once and anchored to the icon; its group type is refreshed
        /// on every open.
        /// </summary>
        private void ChartLinkIcon_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (_chartLinkPopup == null)
            {
                _chartLinkPopup = new ChartLinkagePopup(_chartGroupType);
                _chartLinkPopup.PlacementTarget = _chartLinkIcon;
            }

            // In multi-period mode the popup gets the multi-period group type instead of this
            // group's own type.
            if (_multiPeriodModeTag != null && _multiPeriodModeTag.IsChecked == true)
            {
                _chartLinkPopup.SetChartGroupType(ChartGroupBusType.MutilPeriodGroup);
            }
            else
            {
                _chartLinkPopup.SetChartGroupType(_chartGroupType);
            }
            _chartLinkPopup.IsOpen = true;
        }

        /// <summary>
        /// Checks every non-null tag whose content text equals the period name sent by the chart;
        /// tags that do not match are left as they are.
        /// </summary>
        void MainChartGroup_ChartChangePeriodEventHandler(object sender, string name, int periodID)
        {
            foreach (PrivotecTag btn in _btnList)
            {
                if (btn == null)
                {
                    continue;
                }

                PrivotecTag target = btn;
                if (target.Content.ToString() == name)
                {
                    target.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Builds and configures the candle chart group only once. The component agent prepares
        /// candleFunctionList, the chart-group agent creates the widget, and then the layout,
        /// indicators, menus and events are set up. The security is assigned last.
        /// </summary>
        private void MakeCandleChartGroup()
        {
            if (_candleChartGroup == null)
            {
                bool isDiyType = ChartGroupType == ChartGroupBusType.DiyGroup;
                IComponentAgent agent = ModuleHost.CreateObject(WidgetKeys.RefactoryComponent, null) as IComponentAgent;
                // candleFunctionList is passed by ref here and again to BindChartGroupContextMenu
                // and RegisterFunctionByComponentType, so the three calls share one list.
                agent.InitFunctionByComponentType(ChartFamily.Candle, this.CandleFuncList, ref candleFunctionList, !isDiyType, false);
                IChartGroupAgent chartGroupAgent = ModuleHost.CreateObject(WidgetKeys.RefactoryChartGroup, _ownerWindow) as IChartGroupAgent;
                _candleChartGroup = chartGroupAgent.MakeChartGroup(ChartFamily.Candle) as Widget;
                IDiyContext deContext = _candleChartGroup as IRefactoryChartGroup;
                if (deContext != null)
                    deContext.ChartDisContext = _chartContext;
                (_candleChartGroup as IRefactoryChartGroup).IsDoubleClickToMainChartGroup = IsCandleDoubleClickJump;
                (_candleChartGroup as IRefactoryChartGroup).IsAllowDeputyDrag = true;
                (_candleChartGroup as IRefactoryChartGroup).ChartGroupType = this._chartGroupType;
                (_candleChartGroup as IRefactoryChartGroup).is_have_cross_line = true;
                (_candleChartGroup as IRefactoryChartGroup).InitializeLayout();
                (_candleChartGroup as IRefactoryChartGroup).OuterSetIndicatorPanelVisible(Jalsavan.Sdk.AppService.ConfigAccessor.Get<ChartShowConfig>(null).IsShowIndicatorPanel, true);
                _candleChartGroup.CastGroup = this.CastGroup;
                (_candleChartGroup as IRefactoryChartGroup).SubPageName = this._pageName;
                // DIY groups use the proportion, order and shortcut lists held in this group's
                // fields; other groups load them from saved configuration by key.
                if (isDiyType)
                {
                    (_candleChartGroup as IRefactoryChartGroup).ProportionRecordDic = this._diyCondleIndicatorProportionConfig;
                    (_candleChartGroup as IRefactoryChartGroup).CandleMainIndicatorVisibleDic = this._diyMainIndicatorOrderConfig;
                    (_candleChartGroup as IRefactoryChartGroup).CandleMainShortCutKeyIndicatorList = this._candleDiyMainIndicatorVisibleList;
                    (_candleChartGroup as IRefactoryChartGroup).CandleViceShortCutKeyIndicatorList = this._candleDiyViceIndicatorVisibleList;
                }
                else
                {
                    (_candleChartGroup as IRefactoryChartGroup).ProportionRecordDic = this.GetIndicatorProportionConfig("candle_deputy", true);
                    (_candleChartGroup as IRefactoryChartGroup).CandleMainIndicatorVisibleDic = GetMainIndicatorConfigDic("candle_main_indicator_order");
                    (_candleChartGroup as IRefactoryChartGroup).CanShowWaterMark = true;

                    (_candleChartGroup as IRefactoryChartGroup).CandleMainShortCutKeyIndicatorList = GetMainIndicatorConfig("candle_main_indicator_last_visible");
                    (_candleChartGroup as IRefactoryChartGroup).CandleViceShortCutKeyIndicatorList = GetMainIndicatorConfig("candle_vice_indicator_last_visible");
                }
                // Watermark display is turned off whenever a multi-period page exists, overriding
                // the true set for non-DIY groups above.
                if (_mutilPeriodPage != null)
                {
                    (_candleChartGroup as IRefactoryChartGroup).CanShowWaterMark = false;
                }
                // Page names without an entry in the indicator config allow only the single candle
                // indicator id.
                if (IndicatorConfig.Instance.PageNameToCandleIndicatorIdsDic.TryGetValue(_pageName, out var keys))
                {
                    (_candleChartGroup as IRefactoryChartGroup).AllIndicatorKeys = keys;
                }
                else
                {
                    (_candleChartGroup as IRefactoryChartGroup).AllIndicatorKeys = new HashSet<string>() { IndicatorIds.CandleIndicatorId };
                }
                if (isDiyType)
                {
                    (_candleChartGroup as IRefactoryChartGroup).OpenedIndicatorKeys = IndicatorConfig.GetReplaceIndicatorSet(_diyCondleShowIndicatorKeys, true);
                }
                else
                {
                    (_candleChartGroup as IRefactoryChartGroup).OpenedIndicatorKeys = GetIndicatorKeys("candle_index", true);
                }
                // DIY and Futures groups load indicators and functions per security, and Futures
                // also loads indicator properties per security. DIY additionally takes its zoom
                // index and a callback to get its container.
                if (_chartGroupType == ChartGroupBusType.DiyGroup)
                {
                    (_candleChartGroup as IRefactoryChartGroup).IsLoadIndicatorsBySecurity = true;
                    (_candleChartGroup as IRefactoryChartGroup).IsLoadFunctionsBySecurity = true;
                    (_candleChartGroup as ICandleChartGroupSettable).ZoomIndex= _diyZoomIndex;
                    (_candleChartGroup as ICandleChartGroupSettable).GetDiyInfoAction += GetDiyContainer;
                }
                else if (_chartGroupType == ChartGroupBusType.Futures)
                {
                    (_candleChartGroup as IRefactoryChartGroup).IsLoadIndicatorsBySecurity = true;
                    (_candleChartGroup as IRefactoryChartGroup).IsLoadFunctionsBySecurity = true;
                    (_candleChartGroup as IRefactoryChartGroup).IsLoadIndicatorPropBySecurity = true;
                }
                // IntelliTrade products use their own candle context menu; all other product types
                // use the standard one.
                var menuList = FuturesPageHelper.CandleMenuList;
                if (ApiController.Instance.ProductType == ProductType.IntelliTrade)
                {
                    menuList = FuturesPageHelper.IntelliTradeCandleMenuList;
                }
                agent.BindChartGroupContextMenu(_candleChartGroup as IRefactoryChartGroup, menuList, ref candleFunctionList);
                agent.RegisterFunctionByComponentType(_candleChartGroup as IChartRegisterable, candleFunctionList);
                (_candleChartGroup as IRefactoryChartGroup).DrawlineControlVisibleChanged = false;
                (_candleChartGroup as IChartChangePeriodEvent).ChartChangePeriodEventHandler += MainChartGroup_ChartChangePeriodEventHandler;
                // Subscribes the visibility handler so candle visibility changes reach
                // CandleIsVisibleChanged.
                _candleChartGroup.IsVisibleChanged += new DependencyPropertyChangedEventHandler(_candleChartGroup_IsVisibleChanged);
                (_candleChartGroup as IRefactoryChartGroup).ParentGrid = _parentGrid;
                (_candleChartGroup as ISecuritySettable).security = security;
            }
        }

        /// <summary>
        /// Fills the trend drop-down with one item per count in TrendCountsWithHalfDay. The count
        /// 1.0 shows "分时" as its selection text instead of its drop-down text.
        /// </summary>
        private void CreateTrendDropDown()
        {
            // 创建周期选项列表
            var trendItems = new List<TrendItem>();

            foreach (double count in TrendCountsWithHalfDay)
            {
                var trendItem = new TrendItem
                {
                    Count = count,
                    DropdownText = GetTrendCountDisplayText(count),
                    SelectionText = count == 1.0 ? "分时" : GetTrendCountDisplayText(count)
                };
                trendItems.Add(trendItem);
            }


            _trendComboBox.ItemsSource = trendItems;
            // Index 1 picks the one-day item only because the half-day item sits at index 0 of
            // this list.
            _trendComboBox.SelectedIndex = 1; // 默认选择1日（因为有半日选项）

            // The handler is attached after the initial selection, so setting the default does not
            // save a count or switch pages.
            _trendComboBox.SelectionChanged += TrendComboBox_SelectionChanged;
        }

        /// <summary>
        /// Maps a count to its label: 0.5 and 1.0 have fixed texts, and any other count is
        /// truncated to an integer and passed to GetChineseNumber. For example, 3 becomes
        /// GetChineseNumber(3) + "日".
        /// </summary>
        private static string GetTrendCountDisplayText(double count)
        {
            if (count == 0.5)
            {
                return "半日";
            }
            else if (count == 1.0)
            {
                return "当日";
            }
            else
            {
                return GetChineseNumber((int)count) + "日";
            }
        }

        private static string GetChineseNumber(int num)
        {
            string[] chineseNumbers = { "二", "三", "四", "五", "六", "七", "八", "九", "十" };
            // Only 2 to 10 map into the array, at index num - 2; for example, 3 reads index 1. Any
            // other number, such as 11, is returned as its digits.
            if (num >= 2 && num <= 10)
                return chineseNumbers[num - 2];
            return num.ToString();
        }

        /// <summary>
        /// Handles a user pick. It saves the count for this group type, window and period key,
        /// creates the trend group if needed and shows it, refreshes multi-day data when the trend
        /// period is current, and then runs the trend tag command.
        /// </summary>
        private void TrendComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_trendComboBox.SelectedItem is TrendItem selectedItem)
            {
                double count = selectedItem.Count;

                // 保存多日分时配置
                TrendConfigManager.GetInstance().SetMultipleTrendCount(
                    count,
                    ChartGroupType,
                    _ownerWindow.ID,
                    PeriodKey);

                // 分时图组尚未创建时先创建
                if (this._trendChartGroup == null)
                {
                    // The trend group is created lazily here, and it must be added to the grid
                    // before UpdateChartGroupVisiable can show it.
                    MakeTrendChartGroup();
                    AddControlToGrid(_trendChartGroup);
                }

                // 更新图表显示
                this.UpdateChartGroupVisiable(_trendChartGroup);
                SetDrawlineControlPeriod();

                // 埋点统计
                CbasControl.SendActionInPage(
                    25030,
                    CbasKeyInput.NoneKey,
                    CbasMouseInput.LeftButtonDown,
                    new string[] { "周期切换", selectedItem.DropdownText + "分时" });

                // 刷新多日分时数据
                if (this._trendChartGroup != null && _currentPeriod == Periods.trend)
                {
                    // The refresh is requested only when the chart group implements
                    // ITrendChartGroupSettable; otherwise it is skipped.
                    if ((this._trendChartGroup as ITrendChartGroupSettable) is ITrendChartGroupSettable trendChartGroupSettable)
                    {
                        trendChartGroupSettable.RefreshMultipleTrend();
                    }
                }

                // Checking the trend tag and running its command makes the picked count take
                // effect as a trend period switch.
                _trendTag.IsChecked = true;
                HadleQuotationBarCommamd(_trendTag);
            }
        }

        /// <summary>
        /// 处理多日分时计数变更事件
        /// </summary>
        private void OnMultiTrendCountChanged(object sender, MultiTrendCountChangedEventArgs e)
        {
            // 1. 窗口过滤 - 只处理当前窗口的消息
            if (this._ownerWindow?.ID != e.WindowId)
                return;

            // 2. 上下文过滤 - 根据图表类型判断是否处理
            bool shouldProcess = false;

            // A Futures group accepts a change only when the event's period key is non-empty and
            // equals its own PeriodKey.
            if (this.ChartGroupType == ChartGroupBusType.Futures && !string.IsNullOrEmpty(e.PeriodKey)
                && e.PeriodKey == this.PeriodKey)
            {
                // 期货页面（PeriodKey一致）
                shouldProcess = true;
            }
            else if (this.ChartGroupType == ChartGroupBusType.Quotation && string.IsNullOrEmpty(e.PeriodKey))
            {
                // 独立行情页面（PeriodKey为空）
                shouldProcess = true;
            }
            else if (this.ChartGroupType == ChartGroupBusType.DiyGroup && !string.IsNullOrEmpty(e.PeriodKey)
                && this.DiyContainer != null)
            {
                // 自定义图组（PeriodKey = DiyContainer.DiyContainerHashCode）
                if (e.PeriodKey == this.DiyContainer.DiyContainerHashCode.ToString())
                {
                    shouldProcess = true;
                }
            }

            // A Quotation group accepts only events with an empty period key, and a DIY group
            // accepts only the key that equals its container hash code. Anything else is dropped.
            if (!shouldProcess)
                return;

            // 3. 更新ComboBox的选中项
            if (_trendComboBox.SelectedItem is TrendItem currentItem && Math.Abs(currentItem.Count - e.NewValue) > 0.001)
            {
                // When no item has the new count, the current selection is kept.
                foreach (TrendItem item in _trendComboBox.Items)
                {
                    if (Math.Abs(item.Count - e.NewValue) < 0.001)
                    {
                        // The handler is detached while selecting, so applying a broadcast value
                        // does not save it again or switch the chart.
                        _trendComboBox.SelectionChanged -= TrendComboBox_SelectionChanged;
                        _trendComboBox.SelectedItem = item;
                        _trendComboBox.SelectionChanged += TrendComboBox_SelectionChanged;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 响应可用交易日数量变化事件
        /// </summary>
        private void OnAvailableTrendCountChanged(object sender, AvailableTrendCountChangedEventArgs e)
        {
            // Ignores the event when there is no valid security or when the event's code differs
            // from the current security's code.
            if (security == null || Security.IsNullOrBad(security))
                return;

            // 校验事件的合约代码是否匹配当前页面的合约
            if (security.Code?.ToString() != e.SecurityCode)
                return;

            // 可用数量变化时更新并刷新 UI
            if (Math.Abs(_currentMaxAvailableTrendCount - e.AvailableCount) > 0.001)
            {
                // The list is rebuilt only when the available count changes by more than 0.001.
                _currentMaxAvailableTrendCount = e.AvailableCount;
                RefreshTrendComboBox();
            }
        }

        /// <summary>
        /// 刷新多日分时下拉框选项
        /// </summary>
        private void RefreshTrendComboBox()
        {
            // Reads the saved count for this context, with 1.0 as the default, and clamps it to
            // the available count. For example, a saved 5 with 3 days available becomes 3; a saved
            // 2 with 3 available stays 2.
            double selectedCount = TrendConfigManager.GetInstance().GetMultipleTrendCount(
                true,
                ChartGroupType,
                1.0,
                _ownerWindow.ID,
                PeriodKey);

            // 只有当selectedCount超出availableCount时才调整为availableCount，保持用户原有选择
            if (selectedCount > _currentMaxAvailableTrendCount)
            {
                selectedCount = _currentMaxAvailableTrendCount;
            }

            // 更新下拉框选项（保持之前的选中值，让RefreshTrendComboBoxByAvailableCount处理）
            RefreshTrendComboBoxByAvailableCount(_currentMaxAvailableTrendCount, selectedCount);
        }

        /// <summary>
        /// 根据可用交易日数量刷新下拉选项（核心方法）
        /// </summary>
        /// <param name="availableCount">可用交易日数量</param>
        /// <param name="currentSelectedCount">当前选中的计数（用于选中状态管理）</param>
        private void RefreshTrendComboBoxByAvailableCount(double availableCount, double currentSelectedCount)
        {
            // 判断是否支持半日交易
            bool isHalfDaySupported = !Security.IsNullOrBad(security) && security.Market.IsSupportHalfDay();


            // 生成新的选项列表
            var trendItems = new List<TrendItem>();

            // The half-day item is offered only when the security's market supports it. Otherwise
            // a selected count below 1.0 is moved to 1.0, because no 0.5 item will exist.
            if (isHalfDaySupported)
            {
                trendItems.Add(new TrendItem { Count = 0.5, DropdownText = "半日", SelectionText = "半日" });
            }
            else
            {
                // 不支持半日时将半日的状态更新为当日
                if (currentSelectedCount < 1.0)
                {
                    currentSelectedCount = 1.0;
                }
            }

            // One item is added per whole day up to the integer part of availableCount. For
            // example, 3.0 gives 1, 2 and 3, and with half-day support the full list is 0.5, 1, 2,
            // 3.
            for (int i = 1; i <= (int)availableCount; i++)
            {
                trendItems.Add(new TrendItem
                {
                    Count = i,
                    DropdownText = GetTrendCountDisplayText(i),
                    SelectionText = i == 1 ? "分时" : GetTrendCountDisplayText(i)
                });
            }

            // 更新数据源
            _trendComboBox.SelectionChanged -= TrendComboBox_SelectionChanged;
            // The handler stays detached while the source is swapped and the selection is
            // restored, so rebuilding the list does not save a count or switch the chart.
            _trendComboBox.ItemsSource = trendItems;

            // 恢复选中状态
            // 确定实际选中值（超出availableCount时使用availableCount）
            double actualSelectedCount = (currentSelectedCount > availableCount) ? availableCount : currentSelectedCount;

            // 在新列表中找到对应项并选中
            foreach (var item in trendItems)
            {
                // Selects the first item within 0.001 of the clamped count. If none matches, for
                // example when the list is empty, no item is selected here.
                if (Math.Abs(item.Count - actualSelectedCount) < 0.001)
                {
                    _trendComboBox.SelectedItem = item;
                    break;
                }
            }

            // The handler is reattached whether or not an item was selected.
            _trendComboBox.SelectionChanged += TrendComboBox_SelectionChanged;
        }

        /// <summary>
        /// 从内存模型同步到下拉框选项
        /// </summary>
        private void SyncTrendComboBoxFromMemory()
        {
            // 从内存模型获取当前周期计数
            double currentCount = TrendConfigManager.GetInstance().GetMultipleTrendCount(
                true,
                ChartGroupType,
                1.0,
                _ownerWindow.ID,
                PeriodKey);

            // 手动触发事件联动，让下拉框自动更新
            var eventArgs = new MultiTrendCountChangedEventArgs(
                _ownerWindow.ID,
                currentCount,
                PeriodKey);

            // Sends the saved count through the same filter used for broadcasts, with this
            // window's ID and PeriodKey. The drop-down is therefore updated only when this group's
            // own key passes the filter for its type.
            OnMultiTrendCountChanged(this, eventArgs);
        }
    }
}
