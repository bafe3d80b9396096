/*
 * Switches a chart group between its trend (分时), multi-period, F10, candle (K线) and tick views,
 * and keeps the period tab bar, period dropdown and multi-period checkbox list in step with that
 * choice. Each view is created on first use and placed in the same grid cell, and only the
 * selected one is left visible. Selection flows through ChartTabBarSelectionChanged, which also
 * updates drawline, link icon and button states and, for manual changes, broadcasts a period
 * linkage. ReSetChartTabBar rebuilds _btnList and the dropdown items, and ResetPeriodChecked must
 * run after it, because it searches those lists to re-check the remembered command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Privotec;
using Privotec.Core;
using Privotec.CompositeControl;
using Privotec.Cbas;
using Privotec.Interface;
using Privotec.Api.Quotes;
using Privotec.Sdk;
using Privotec.Sdk.ModuleModel;
using Privotec.BusinessModule;
using Privotec.UI.Controls;
using Privotec.UI;
using Flight.API;
using Flight.Base;
using Jalsavan.Sdk;
using Privotec.Util;

namespace Product.Base
{
    /// <summary>
    /// MainChartGroup
    /// </summary>
    public partial class MainChartGroup : Widget, ISecuritySettable,//修改品种接口
                                          IMainChartGroupParamter,//修改周期参数
                                          IMainChartGroupPageInteractive,
                                          IChartGroupMouseOver,//鼠标停靠
                                          IDiyConfig,//自定义
                                          IDiyMenuItemSettable, IHotKeyboardGlobal,
                                          IChartPeriodLinkage//联动接口
    {
        #region 周期控制条
        /// <summary>
        /// Branches on the command. Each branch builds its view only when the field is still null,
        /// registers it with AddControlToGrid (which starts it collapsed) and then lets
        /// UpdateChartGroupVisiable show only that view. The shared steps after the branches set
        /// button, drawline, link-icon and tag states. isManualChangePeriod is false when the call
        /// comes from SetCheckedTagByCommandInfo, so a change received through linkage is not
        /// broadcast again.
        /// </summary>
        void ChartTabBarSelectionChanged(QuotationBarCommandInfo commandInfo, bool isManualChangePeriod)
        {
            if (commandInfo.command == QuotationBarCommand.分时)
            {
                // _currentPeriod is the value sent in the linkage notification at the end. The
                // multi-period and F10 branches leave it unchanged.
                _currentPeriod = Periods.trend;
                if (_trendChartGroup == null)
                {
                    MakeTrendChartGroup();
                    AddControlToGrid(_trendChartGroup);
                }
                UpdateChartGroupVisiable(_trendChartGroup);
                SetDrawlineControlPeriod();
                CbasControl.SendActionInPage(25030, CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, "分时");
            }
            else if (commandInfo.command == QuotationBarCommand.多周期图)
            {
                if (_mutilPeriodPage == null)
                {
                    InitMultiPeriodPage();
                }
                UpdateChartGroupVisiable(_mutilPeriodPage);
                CbasControl.SendActionInPage(25030, CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, "多周期图");
            }
            else if (commandInfo.command == QuotationBarCommand.F10)
            {
                if (_f10Page == null)
                {
                    _f10Page = new F10WebPage();
                    _f10Page.security = this.security;
                    AddControlToGrid(_f10Page);
                }

                UpdateChartGroupVisiable(_f10Page);
                CbasControl.SendActionInPage(25030, CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, "合约资料");
            }
            else if (commandInfo.command == QuotationBarCommand.K线)
            {
                if (_candleChartGroup == null)
                {
                    MakeCandleChartGroup();
                    AddControlToGrid(_candleChartGroup);
                }
                // If the candle group does not implement IRefactoryChartGroup, the method returns
                // here. The group has already been added but stays collapsed, and all the shared
                // steps below are skipped.
                if (!(_candleChartGroup is IRefactoryChartGroup chart))
                {
                    return;
                }
                // The period is assigned only when it differs, so choosing the already active
                // period does not reassign it.
                if (chart.module_period != commandInfo.period)
                {
                    chart.module_period = commandInfo.period;
                }
                _currentPeriod = commandInfo.period;
                UpdateChartGroupVisiable(_candleChartGroup);
                SetDrawlineControlPeriod();
                // Unlike the other branches, this action event also carries the period name.
                CbasControl.SendActionInPage(25030, CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, "周期切换", commandInfo.period.name);
            }
            else if (commandInfo.command == QuotationBarCommand.Tick)
            {
                _currentPeriod = Periods.tick;
                if (_tickChartGroup == null)
                {
                    MakeTickChartGroup();
                    // MakeTickChartGroup can leave the field null. In that case nothing is added,
                    // UpdateChartGroupVisiable(null) changes nothing, and the previously shown
                    // view stays visible.
                    if (_tickChartGroup != null)
                    {
                        AddControlToGrid(_tickChartGroup);
                    }
                }
                UpdateChartGroupVisiable(_tickChartGroup);
                CbasControl.SendActionInPage(25030, CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, "Tick");
            }
            // Runs for every command, including a tick command whose view could not be created.
            ChangeBtnVisibilityStatus(commandInfo);

            //Tick和F10界面不允许划线
            if (commandInfo.command == QuotationBarCommand.Tick || commandInfo.command == QuotationBarCommand.F10)
            {
                // Disabling also turns off the F12 key and hides the drawline icon and control.
                // See SetDrawlineEnable.
                SetDrawlineEnable(false);
            }
            else
            {
                SetDrawlineEnable(true);
            }

            //联动只保留分周期图、分时和K线
            if (commandInfo.command == QuotationBarCommand.分时 || commandInfo.command == QuotationBarCommand.K线 || commandInfo.command == QuotationBarCommand.多周期图)
            {
                // The link icon is shown for exactly the three commands in the condition above,
                // and hidden for F10 and Tick.
                _chartLinkIcon.Visibility = Visibility.Visible;
            }
            else
            {
                _chartLinkIcon.Visibility = Visibility.Collapsed;
            }

            // IsChecked is nullable, so a null state counts as unchecked and gets the C2
            // foreground.
            string foreKey = _trendTag.IsChecked==true ? BrushKeys.C1 : BrushKeys.C2;
            _trendTag.SetForegroundKey(foreKey);

            string foreKey2 = _cmbPeriodTag.IsChecked == true ? BrushKeys.C1 : BrushKeys.C2;
            _cmbPeriodTag.SetForegroundKey(foreKey2);

            // A notification is sent only for a manual change while _isSetPeriodLink is false, and
            // only if the trend, candle or tick view is visible. For example, a manual switch to
            // 多周期图 leaves only the multi-period page visible, so nothing is sent.
            if (isManualChangePeriod && !_isSetPeriodLink)
            {
                //分时，K线联动通知
                if ((_trendChartGroup != null && _trendChartGroup.Visibility == Visibility.Visible) ||
                    (_candleChartGroup != null && _candleChartGroup.Visibility == Visibility.Visible) ||
                    (_tickChartGroup != null && _tickChartGroup.Visibility == Visibility.Visible))
                {
                    ChartLinkageRangeParam rangeParam = GetLinkageRangeParam();
                    LinkageManager.GetInstance().NotifyPeriodLinkage(rangeParam, _currentPeriod);
                }
            }

        }

        /// <summary>
        /// Does nothing unless _drawlineControl implements IDrawLineControl. The period passed
        /// comes from GetDrawLinePeriodID together with the current security.
        /// </summary>
        void SetDrawlineControlPeriod()
        {
            if (_drawlineControl is IDrawLineControl drawline)
            {
                drawline.SetPeriod(security, GetDrawLinePeriodID(), ControlGrid);
            }
        }

        /// <summary>
        /// When disabled, the control is hidden and the method returns. When enabled, F12 is turned
        /// on and the icon is shown. Whether the drawline panel is also shown depends on the diy
        /// flag for 自定义 groups, or on the page setting for other groups.
        /// </summary>
        void SetDrawlineEnable(bool enable)
        {
            if (!enable)
            {
                _f12KeyEnable = false;
                _drawlineIcon.Visibility = Visibility.Collapsed;

                SetDrawLineContorlVisible(false, false);
                return;
            }

            bool isShowDrawlineControl = false;
            _f12KeyEnable = true;
            if (_chartGroupType == ChartGroupBusType.自定义)
            {
                isShowDrawlineControl = _diyPageDrawlineBorderVisible;
            }
            else
            {
                // The setting is compared case-insensitively with "true". For example, "True"
                // shows the control, while an empty value or "yes" hides it.
                string isVisible = _ownerWindow.QuotationPageConfig.GetValue("DrawlineControlVisible", "");
                if (!string.IsNullOrEmpty(isVisible) && isVisible.ToLower() == "true")
                {
                    isShowDrawlineControl = true;                    
                }
            }


            _drawlineIcon.Visibility = Visibility.Visible;
            if (isShowDrawlineControl)
            {
                //快捷菜单同步标记状态
                _drawlineIcon.FillResouceKey = BrushKeys.C4;

                // The panel is initialised only on the path where it becomes visible.
                InitDrawlinePanel();
            }
            else
            {
                _drawlineIcon.FillResouceKey = BrushKeys.C2;
            }

            SetDrawLineContorlVisible(isShowDrawlineControl, false);
        }

        /// <summary>
        /// 设置选中周期
        /// 由联动调用，本次只支持周期内的，不会跨期
        /// </summary>
        /// <param name="commandInfo"></param>
        public void SetCheckedTagByCommandInfo(QuotationBarCommandInfo commandInfo)
        {
            // A null command is ignored entirely, so no view change and no selection update take
            // place.
            if (commandInfo == null)
            {
                return;
            }

            // Passing false keeps this linkage-driven change from triggering another linkage
            // notification.
            ChartTabBarSelectionChanged(commandInfo, false);

            // Stores the command for the owner window before ResetPeriodChecked runs. In the
            // non-diy, non-local mode, that method reads this same value back to set the check
            // states.
            QuotationInstance.instance.SetSelectedCommand(_ownerWindow.ID, commandInfo);
            ResetPeriodChecked();
        }
        #endregion

        #region 图表组控制
        /// <summary>
        /// Every view shares row 0 and column 0 of ControlGrid, so they overlap, and
        /// UpdateChartGroupVisiable decides which one is seen. The callers add each view once,
        /// guarded by their own null checks.
        /// </summary>
        void AddControlToGrid(UIElement obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj", "control is null");
            }

            _groupControlList.Add(obj);
            ControlGrid.Children.Add(obj);
            obj.Visibility = Visibility.Collapsed;
            Grid.SetRow(obj, 0);
            Grid.SetColumn(obj, 0);
        }

        /// <summary>
        /// A null argument changes nothing. An element not in _groupControlList still collapses
        /// every registered view without showing the argument.
        /// </summary>
        void UpdateChartGroupVisiable(UIElement obj)
        {
            if (obj != null)
            {
                foreach (UIElement item in _groupControlList)
                {
                    if (item == obj)
                    {
                        item.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        item.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// The right button is collapsed for F10 even in full screen, and is shown for other
        /// commands only when not in full screen. F10PageVisibleChanged reports Visible only for
        /// F10.
        /// </summary>
        void ChangeBtnVisibilityStatus(QuotationBarCommandInfo commandInfo)
        {
            //除了F10界面，大屏按钮都是显示的
            if (commandInfo.command == QuotationBarCommand.多周期图)
            {                
                if (!_isFullScreen && _rightButton != null)
                {
                    _rightButton.Visibility = Visibility.Visible;
                }
                //隐藏F10右边按钮
                F10PageVisibleChanged?.Invoke(Visibility.Collapsed);
            }
            else if (commandInfo.command == QuotationBarCommand.F10)
            {
                if (_rightButton != null)
                {
                    _rightButton.Visibility = Visibility.Collapsed;
                }                
                //显示F10右边按钮
                F10PageVisibleChanged?.Invoke(Visibility.Visible);
            }
            else
            {
                if (!_isFullScreen && _rightButton != null)
                {
                    _rightButton.Visibility = Visibility.Visible;
                }
                //隐藏F10右边按钮
                F10PageVisibleChanged?.Invoke(Visibility.Collapsed);
            }

            // For multi-period, every tab except _multiPeriodModeTag is unchecked, and the method
            // returns before the dropdown-transition logic below.
            if (commandInfo.command == QuotationBarCommand.多周期图)
            {
                foreach (var item in _btnList)
                {
                    if (item != _multiPeriodModeTag)
                    {
                        item.IsChecked = false;
                    }
                }
                if (_cmbPeriodTag.Visibility == Visibility.Visible)
                {
                    _cmbPeriodTag.IsChecked = false;
                }
                return;
            }

            //保持周期下拉框当前选中
            if (_currentSelectTabItem == _cmbPeriodTag && _lastSelectTabItem != _cmbPeriodTag)
            {
                foreach (var item in _btnList)
                {
                    item.IsChecked = false;
                }
            }
            else if (_currentSelectTabItem != _cmbPeriodTag && _lastSelectTabItem == _cmbPeriodTag)
            {
                _cmbPeriodTag.IsChecked = false;
            }
            else if (_currentSelectTabItem != _cmbPeriodTag && _lastSelectTabItem != _cmbPeriodTag)
            {
                if (_multiPeriodModeTag != null)
                {
                    _multiPeriodModeTag.IsChecked = false;
                }
                if (_cmbPeriodTag.Visibility == Visibility.Visible)
                {
                    _cmbPeriodTag.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Hides the tag and returns for a bad security, the DVMP product type, the listed markets
        /// and market kinds, and China futures codes ending in LX0 to LX3 (for example, a code
        /// ending "LX1"). Only on the visible paths is the label then chosen: fund markets or OTC
        /// funds get "基金资料", the listed futures markets or CME realtime get "合约资料", and everything
        /// else gets "个股资料".
        /// </summary>
        private void SetF10Tag()
        {
            if (_f10Tag == null)
            {
                return;
            }

            //证券必须不为空
            if (Security.IsNullOrBad(security) || ApiController.Instance.ProductType == ProductType.DVMP)
            {
                _f10Tag.Visibility = Visibility.Collapsed;
                return;
            }

            //香港指数 不支持
            //美股 不支持
            if (security.Market.IsOneOf(Markets.UsaIndex, Markets.JalsavanIndex, Markets.JalsavanTreeIndustry, Markets.ShangHaiGold,
                Markets.HongkongIndex, Markets.USKI, Markets.UZKI, Markets.SpecialFutures, Markets.PreciousMetal) ||
                security.Market.IsOneOfForeign() ||
                security.Market.IsNeedReveal() ||
                (security.Market.IsForeignExchange() && !security.Market.IsCMERealtimeMarket())||
                security.Market.IsArbitrageMarket())
            {
                _f10Tag.Visibility = Visibility.Collapsed;
                return;
            }
            else if (security.Market.IsOnlyChinaFutures())
            {
                //只对国内单品种的非主连主力合约进行处理
                if (security.Code.ToString().EndsWith("LX0") || security.Code.ToString().EndsWith("LX1")
                    || security.Code.ToString().EndsWith("LX2") || security.Code.ToString().EndsWith("LX3"))
                {
                    _f10Tag.Visibility = Visibility.Collapsed;
                    return;
                }
                else
                {
                    _f10Tag.Visibility = Visibility.Visible;
                }
            }
            else
            {
                _f10Tag.Visibility = Visibility.Visible;
            }

           if (security.Market.IsOneOf(Markets.ShenzhenFund, Markets.ShanghaiFund) || security.IsOtcFund())
            {
                _f10Tag.Content = "基金资料";
            }
            else if (security.Market.IsOneOf(Markets.ShangHaiFutures, Markets.DaLianFutures, Markets.ZhengZhouFutures, Markets.IndexFuture,
                    Markets.GuangZhouFutures) || security.Market.IsCMERealtimeMarket()) { _f10Tag.Content = "合约资料"; }
            else { _f10Tag.Content = "个股资料"; }
        }

        //下拉列表更新处理
        void LoadPeriodBtn()
        {
            // Takes the configured periods, sorts them and rebuilds the bar. See ReSetChartTabBar
            // for the filtering by market.
            List<Privotec.Core.Period> listPeriod = Helpers.GetShowPeriods(false);
            listPeriod = Helpers.SortListPeriod(listPeriod);
            ReSetChartTabBar(listPeriod);

        }
        
        public void ReSetChartTabBar(List<Privotec.Core.Period> listPeriod)
        {
            // With a null or bad security, both flags are false, so tick and second periods are
            // removed from the bar.
            bool isChinaFutures = !Security.IsNullOrBad(_security) && _security.Market.IsChinaFutures();//只有商品期货支持Tick周期
            bool isSupportSecondPerid = !Security.IsNullOrBad(_security) && _security.Market.IsSupportSecondPeriod();//只有国内商品期货支持秒周期

            // The selection handler is detached while ItemsSource is replaced and a default item
            // is selected, so those changes do not reach CmbPeriod_SelectionChanged. It is
            // attached again at the end.
            _cmbPeriod.SelectionChanged -= CmbPeriod_SelectionChanged;
            _periodPanel.Children.Clear();
            List<PeriodItem> items = new List<PeriodItem>();
            foreach (var period in listPeriod)
            {
                if (!isChinaFutures && period == Periods.tick)
                {
                    continue;
                }

                if (!isSupportSecondPerid && period.IsSecond)
                {
                    continue;
                }

                // Tick maps to the Tick command and every other period to K线. The button and the
                // dropdown item get the same period and command, so ResetPeriodChecked can match
                // either one.
                QuotationBarCommand command = period == Periods.tick ? QuotationBarCommand.Tick : QuotationBarCommand.K线;
                AddPeriodButton(period.name, command, period);
                items.Add(new PeriodItem() { DropdownText = period.name, SelectionText = period.name, Period = period, Command = command });
            }

            this._cmbPeriod.ItemsSource = items;
            this._originalPeriodItems = items;

            // _btnList is rebuilt in a fixed order: the trend tag, the candle tag, then the tags
            // in _midPanel and _periodPanel whose Tag is a QuotationBarCommandInfo.
            // ResetPeriodChecked searches it in this order and stops at the first visible match.
            _btnList.Clear();
            _btnList.Add(_trendTag);
            _btnList.Add(_candleTag);
            foreach (var obj in _midPanel.Children)
            {
                if (obj is PrivotecTag commandTag && commandTag.Tag is QuotationBarCommandInfo)
                {
                    _btnList.Add(commandTag);
                }
            }
            foreach (var obj in _periodPanel.Children)
            {
                if (obj is PrivotecTag commandTag && commandTag.Tag is QuotationBarCommandInfo)
                {
                    _btnList.Add(commandTag);
                }
            }
            // The size-change handler is called directly, with null sender and args, now that
            // _periodPanel has new children.
            OnPeriodSizeChanged(null, null);

            // Only when the new items leave no selection is the first item selected, and this
            // happens while the handler is still detached.
            if (this._cmbPeriod.SelectedItem == null)
            {
                this._cmbPeriod.SelectedIndex = 0;
            }
            this._cmbPeriod.SelectionChanged += CmbPeriod_SelectionChanged;
        }

        /// <summary>
        /// Replaces the shared MultiPageSettingInstance checkbox list with one checkbox per period,
        /// checks those shown in the bar, sorts them, and fills the panel with hover-highlighted
        /// labels followed by _btnDiy, a separator and _btnOk.
        /// </summary>
        void ResetMoreperiodListBox(StackPanel panel)
        {
            MultiPageSettingInstance.instance.list_check_box.Clear();
            foreach (var period in Helpers.GetAllPeiods(false, true))
            {
                CheckBox checkBox = new CheckBox()
                {
                    Padding = new Thickness(2, 2, 0, 0),
                    Content = period.name.ToString(),
                    Tag = period
                };
                MultiPageSettingInstance.instance.list_check_box.Add(checkBox);
                checkBox.Margin = new Thickness(10, 0, 0, 0);
            }

            List<Privotec.Core.Period> my_checked_period = Privotec.Sdk.Helpers.GetShowPeriods(false);
            foreach (var tmp_check_box in MultiPageSettingInstance.instance.list_check_box)
            {
                foreach (var item in my_checked_period)
                {
                    // Periods are matched by name string, not by Period equality.
                    if (item.name == tmp_check_box.Content.ToString())
                    {
                        tmp_check_box.IsChecked = true;
                        break;
                    }
                }

            }

            sort_list_check_box();
            //非国内商品期货隐藏tick周期和秒周期
            bool isChinaFutures = !Security.IsNullOrBad(_security) && !_security.Market.IsChinaFutures();
            bool isSupportSecondPerid = !Security.IsNullOrBad(_security) && !_security.Market.IsSupportSecondPeriod();
            panel.Children.Clear();

            foreach (var tmp_check_box in MultiPageSettingInstance.instance.list_check_box)
            {
                Label lb_color = new Label()
                {
                    Content = tmp_check_box,
                    Margin = new Thickness(4, 3, 4, 3)
                };
                // lb_color is declared inside the loop, so each handler pair changes only its own
                // label.
                lb_color.MouseEnter += (sender,e) =>
                {
                    lb_color.SetBackgroundKey( BrushKeys.F1);
                };
                lb_color.MouseLeave += (sender, e) =>
                {
                    lb_color.SetBackgroundKey( BrushKeys.Transparent);
                };
                panel.Children.Add(lb_color);
                if (isChinaFutures && ((Period)tmp_check_box.Tag) == Periods.tick)
                {
                    lb_color.Visibility = Visibility.Collapsed;
                }
                else if(isSupportSecondPerid && ((Period)tmp_check_box.Tag).IsSecond)
                {
                    lb_color.Visibility = Visibility.Collapsed;
                }
                // The tooltip is set on every second-period checkbox, including ones whose label
                // was collapsed above.
                if (((Period)tmp_check_box.Tag).IsSecond)
                {
                    tmp_check_box.ToolTip = "秒周期仅支持国内商品期货";
                }
            }
            panel.Children.Add(_btnDiy);

            Separator sp = new Separator();
            panel.Children.Add(sp);
            panel.Children.Add(_btnOk);
            panel.Width = 80;
        }

        //周期排序
        public void sort_list_check_box()
        {
            // Orders the checkboxes by GetRealId in two groups. Ids of 16384 or more come first,
            // in ascending order. All others follow, in ascending order of a key that is id minus
            // 5000 for ids from 12544 up and the plain id below that. For example, ids 16400,
            // 7000, 12600 and 8000 end up as 16400, 7000, 12600 (key 7600), 8000. When two
            // checkboxes share a key, the later one replaces the earlier one, which then drops out
            // of the list.
            SortedDictionary<int, CheckBox> min_price = new SortedDictionary<int, CheckBox>();

            SortedDictionary<int, CheckBox> min_price2 = new SortedDictionary<int, CheckBox>();
            foreach (var tmp_check_box in MultiPageSettingInstance.instance.list_check_box)
            {
                Period p = (Period)tmp_check_box.Tag;
                if (p.GetRealId() >= 16384)
                {
                    min_price[p.GetRealId()] = tmp_check_box;
                }
                else if (p.GetRealId() >= 12544)
                {
                    min_price2[p.GetRealId() - 5000] = tmp_check_box;
                }
                else
                    min_price2[p.GetRealId()] = tmp_check_box;
            }
            MultiPageSettingInstance.instance.list_check_box.Clear();
            foreach (KeyValuePair<int, CheckBox> pair in min_price)
            {
                MultiPageSettingInstance.instance.list_check_box.Add(pair.Value);
            }

            foreach (KeyValuePair<int, CheckBox> pair in min_price2)
            {
                MultiPageSettingInstance.instance.list_check_box.Add(pair.Value);
            }
        }

        /// <summary>
        /// LoadPeriodBtn must run first, because ResetPeriodChecked searches the rebuilt _btnList
        /// and dropdown items.
        /// </summary>
        void ApplyPeriods()
        {
            LoadPeriodBtn();
            ResetPeriodChecked();
        }

        /// <summary>
        /// The remembered command comes from _diySelectCommand for 自定义 groups, from period memory
        /// when UseLocalSelected is set, and otherwise from QuotationInstance for the owner window.
        /// IsCheckSetFocus is false while the check states change. The null-command and hidden-F10
        /// returns leave it false.
        /// </summary>
        void ResetPeriodChecked()
        {
            IsCheckSetFocus = false;
            bool bTemp = true;
            bool isMatch = false;            
            QuotationBarCommandInfo pinfo = null;
            if (ChartGroupType == ChartGroupBusType.自定义)
            {
                pinfo = _diySelectCommand;
            }
            else if (UseLocalSelected)
            {
                //本身周期支持记忆，但是要获得记忆内容
                if (LocalSelectedNeedSave)
                {
                    _localSelectCommand = GetPeriodMemory();
                }
                pinfo = _localSelectCommand;
            }
            else
            {
                pinfo = QuotationInstance.instance.GetSelectCommand(_ownerWindow.ID);
            }

            if (pinfo == null)
            {
                return;
            }

            // If _multiPeriodModeTag is null, no branch matches and the trend fallback below
            // applies.
            if (pinfo.command == QuotationBarCommand.多周期图 && _multiPeriodModeTag != null)
            {
                _cmbPeriodTag.IsChecked = false;
                _multiPeriodModeTag.IsChecked = true;
                isMatch = true;
            }
            else if (pinfo.command == QuotationBarCommand.F10)
            {
                // When the F10 tag is hidden, trend is checked and saved as the window's
                // selection. The method then returns before the dropdown reset and
                // SetIconVisibility.
                if (_f10Tag.Visibility == Visibility.Visible)
                {
                    _cmbPeriodTag.IsChecked = false;
                    _f10Tag.IsChecked = true;
                    isMatch = true;

                    //通知更改周期图右边的按钮显示状态
                    F10PageVisibleChanged?.Invoke(Visibility.Visible);
                }
                else
                {
                    _cmbPeriodTag.IsChecked = false;
                    _trendTag.IsChecked = true;
                    QuotationInstance.instance.SetSelectedCommand(_ownerWindow.ID, _trendTag.Tag as QuotationBarCommandInfo);

                    //通知恢复周期图右边的按钮显示状态
                    F10PageVisibleChanged?.Invoke(Visibility.Collapsed);

                    return;
                }
            }
            else if (pinfo.command == QuotationBarCommand.分时
                || pinfo.command == QuotationBarCommand.K线
                || pinfo.command == QuotationBarCommand.Tick)
            {
                if (pinfo.command == QuotationBarCommand.分时)
                {
                    _trendTag.IsChecked = true;
                    // Only the trend case also passes the tag to HadleQuotationBarCommamd after
                    // checking it.
                    HadleQuotationBarCommamd(_trendTag);
                    isMatch = true;
                }
                else if (pinfo.command == QuotationBarCommand.K线 && pinfo.period == Privotec.Core.Periods.day)
                {
                    _candleTag.IsChecked = true;
                    isMatch = true;
                }
                else
                {
                    foreach (var item in this._btnList)
                    {
                        QuotationBarCommandInfo cinfo = item.Tag as QuotationBarCommandInfo;
                        // The command and period must both match, and the button must be visible.
                        // A button hidden by layout is skipped, so the dropdown can still claim
                        // that period.
                        if (pinfo.command == cinfo.command && pinfo.period == cinfo.period && item.Visibility == Visibility.Visible)
                        {
                            item.IsChecked = true;
                            isMatch = true;
                            break;
                        }
                    }

                    if (!isMatch)
                    {
                        //下拉列表周期选择
                        if (_cmbPeriodTag.Visibility == Visibility.Visible && this._cmbPeriod.ItemsSource is List<PeriodItem> list)
                        {
                            foreach (var item in list)
                            {
                                if (pinfo.period == item.Period)
                                {
                                    _cmbPeriodTag.IsChecked = true;
                                    this._cmbPeriod.SelectedItem = item;

                                    isMatch = true;
                                    // bTemp becomes false only when the match came through the
                                    // dropdown. Every other outcome resets the dropdown to its
                                    // first item below.
                                    bTemp = false;
                                    break;
                                }
                            }
                        }
                    }
                }

            }

            //下拉框未匹配时默认选中第一项，不触发周期切换
            if (bTemp && _cmbPeriodTag.Visibility == Visibility.Visible
                && this._cmbPeriod.ItemsSource is List<PeriodItem> items)
            {
                PeriodItem firstItem = items.FirstOrDefault();
                if (firstItem != null)
                {
                    // _isAllowChangePeriod is cleared around the assignment and set again right
                    // after it.
                    this._isAllowChangePeriod = false;
                    this._cmbPeriod.SelectedItem = firstItem;
                    this._isAllowChangePeriod = true;
                }
            }

            // With period memory, the stored command is read before the trend tag is checked and
            // then assigned back and saved. The memory therefore ends as it was before the
            // fallback, whatever checking the tag triggers. Without memory, the window's current
            // command is read and written back unchanged.
            if (!isMatch)
            {
                QuotationBarCommandInfo oldInfo = null;
                if (LocalSelectedNeedSave)
                {
                    oldInfo = GetPeriodMemory();
                }
                //不存在则回到分时状态
                _trendTag.IsChecked = true;
                if (LocalSelectedNeedSave)
                {
                    _localSelectCommand = oldInfo;
                    SavePeriodMemory();
                }
                else
                {
                    QuotationBarCommandInfo info = QuotationInstance.instance.GetSelectCommand(_ownerWindow.ID);
                    QuotationInstance.instance.SetSelectedCommand(_ownerWindow.ID, info);
                }                
            }

            IsCheckSetFocus = true;

            // Uses the remembered command even when the trend fallback above was applied.
            SetIconVisibility(pinfo.command);
        }
    }
}
