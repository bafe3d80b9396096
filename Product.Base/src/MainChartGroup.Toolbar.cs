/*
 * Toolbar behaviour of the main quotation chart group. It shows or hides the drawing-line,
 * warning-line, trade-line and screenshot icons based on the selected tab and the current
 * security. It opens and closes the drawing-line panel and saves that state, captures the chart
 * grid into a screenshot window, and runs the full-screen and side-collapse buttons. Page codes
 * and period keys are mapped onto the tab buttons in _btnList. Whichever of the trend, tick,
 * candle or multi-period groups is visible receives notices and reports the current period or
 * indicator. Most hotkey handlers forward a HotkeyEnum to SendShortCutToChartGroup, log an action
 * through CbasControl.SendActionInPage, and mark the key handled.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading.Tasks;

using Jalsavan.Sdk;
using Privotec.Core;
using Privotec.Sdk;
using Privotec.Sdk.ModuleModel;
using Privotec.Cbas;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.Interface;
using Privotec.BusinessModule;
using Privotec.CompositeControl;
using Flight.Base;

namespace Product.Base
{
	/// <summary>
	/// 主行情图表组
	/// 1.包括tabbar，tab切换时间组态列表，右侧折叠按钮
	/// </summary>
	public partial class MainChartGroup : Widget, ISecuritySettable, IMainChartGroupParamter, IMainChartGroupPageInteractive, IChartGroupMouseOver, IDiyConfig, IDiyMenuItemSettable, IHotKeyboardGlobal, IChartPeriodLinkage
	{
		/// <summary>
		/// Quotation and F10 tabs disable drawing and hide the warning, trade and screenshot icons.
		/// Any other tab enables drawing, shows the warning icon, and then decides the trade and
		/// screenshot icons from the security.
		/// </summary>
		private void SetIconVisibility(QuotationBarCommand command)
		{
			if (command == QuotationBarCommand.QUOTATION || command == QuotationBarCommand.F10)
			{
				SetDrawlineEnable(false);
				_warnLineIcon.Visibility = System.Windows.Visibility.Collapsed;
                _tradeLineIcon.Visibility = System.Windows.Visibility.Collapsed;
				_screenShotIcon.Visibility = System.Windows.Visibility.Collapsed;
			}
			else
			{
				SetDrawlineEnable(true);
				_warnLineIcon.Visibility = System.Windows.Visibility.Visible;
				// With no usable security the method stops here, so the trade-line and screenshot
				// icons keep whatever visibility they already had.
				if (security.IsNullOrBad())
					return;

                // Options need the global switch, and serial-option markets also need their own
                // switch. The result is passed to the forbid check below.
                bool isEnableOption = FlightCacheHelper.EnableOption;
                if (isEnableOption && security.Market.IsSerialOption())
                    isEnableOption = FlightCacheHelper.EnableSerialOption;
				// Average-price futures with their feature enabled get past the forbid check even
				// when it would block them.
				bool bSupportMaFuture = false;
				if (security.Market.IsAvgFutures() && FlightCacheHelper.EnableMaFuture)
					bSupportMaFuture = true;

				// Stock and stock-option markets never show the trade-line icon, even when
				// ordering is allowed.
				bool isAuth = false;
                if (security.Market.IsStockOption() || security.Market.IsStock())
                    isAuth = true;

				if (!SecurityHelper.IsForbidFutOrder(security, isEnableOption, false, true, true) || bSupportMaFuture)
				{
					if (isAuth)
					{
						_tradeLineIcon.Visibility = System.Windows.Visibility.Collapsed;
					}
					else
					{
						_tradeLineIcon.Visibility = System.Windows.Visibility.Visible;

					}
				}
				else
				{
					_tradeLineIcon.Visibility = System.Windows.Visibility.Collapsed;
				}
				_screenShotIcon.Visibility = System.Windows.Visibility.Visible;

                // Screenshots need a chart grid at least 580 pixels wide and are not offered on
                // DIY pages. For example, a 500-wide grid collapses the icon, and
                // StartScreenShotShare later refuses a capture when it finds the icon collapsed.
                if (this.ControlGrid.ActualWidth < 580 || _chartGroupType == ChartGroupBusType.DIY)
				{
					_screenShotIcon.Visibility = System.Windows.Visibility.Collapsed;
				}
				else
				{
					_screenShotIcon.Visibility = System.Windows.Visibility.Visible;
				}
			}
		}

		/// <summary>
		/// The panel changes only when the requested state differs from the current one. The first
		/// visible chart group, checked in the order trend, tick, candle, multi-period, is flagged
		/// about the change.
		/// </summary>
		private void SetDrawLineContorlVisible(bool visible, bool needSave)
		{
			if (!visible && _drawlineControlBorder.Visibility == System.Windows.Visibility.Visible)
			{
				if (_trendChartGroup != null && _trendChartGroup.IsVisible)
					(_trendChartGroup as IRefactoryChartGroup).DrawlineControlVisibleChanged = true;
				else if (_tickChartGroup != null && _tickChartGroup.IsVisible)
					(_tickChartGroup as IRefactoryChartGroup).DrawlineControlVisibleChanged = true;
				else if (_candleChartGroup != null && _candleChartGroup.IsVisible)
					(_candleChartGroup as IRefactoryChartGroup).DrawlineControlVisibleChanged = true;
				else if (_mutilPeriodPage != null && _mutilPeriodPage.IsVisible)
					_mutilPeriodPage.SetChartGroupDrawlineVisibleChanged();

				_drawlineControlBorder.Visibility = System.Windows.Visibility.Collapsed;
				// The icon fill is C2 while the panel is closed and C4 while it is open, the same
				// pair the screenshot icon uses while its window is open.
				_drawlineIcon.FillResouceKey = BrushKeys.C2;
			}
			else if (visible && _drawlineControlBorder.Visibility != System.Windows.Visibility.Visible)
			{
				if (_trendChartGroup != null && _trendChartGroup.IsVisible)
					(_trendChartGroup as IRefactoryChartGroup).DrawlineControlVisibleChanged = true;
				else if (_tickChartGroup != null && _tickChartGroup.IsVisible)
					(_tickChartGroup as IRefactoryChartGroup).DrawlineControlVisibleChanged = true;
				else if (_candleChartGroup != null && _candleChartGroup.IsVisible)
					(_candleChartGroup as IRefactoryChartGroup).DrawlineControlVisibleChanged = true;
				else if (_mutilPeriodPage != null && _mutilPeriodPage.IsVisible)
					_mutilPeriodPage.SetChartGroupDrawlineVisibleChanged();

				_drawlineControlBorder.Visibility = System.Windows.Visibility.Visible;
				_drawlineIcon.FillResouceKey = BrushKeys.C4;
				// Shareability is recomputed on every opening, so the panel reflects the market of
				// the current security.
				SetSecurityShareable();
			}

			if (needSave)
			{
				// Normal pages persist the state in the page config as the bool's string form
				// ("True" or "False"). DIY pages keep it only in a field.
				if (_chartGroupType != ChartGroupBusType.DIY)
				{
					_ownerWindow.QuotationPageConfig.SetValue("DrawlineControlVisible", _drawlineControlBorder.IsVisible.ToString());
				}
				else
				{
					_diyPageDrawlineBorderVisible = _drawlineControlBorder.IsVisible;
				}
			}
		}

        /// <summary>
        /// Hands the current security, its drawing period id and the chart grid to the drawing
        /// control. Nothing happens if the control is absent or is not an IDrawLineControl.
        /// </summary>
        private void SetDrawlineControlNewSecurity()
		{
			var drawlineControl = _drawlineControl as IDrawLineControl;
			if (drawlineControl != null)
				drawlineControl.SetNewSecurity(security, GetDrawLinePeriodID(), this.ControlGrid);
		}

		/// <summary>
		/// Trend uses the fixed TRENDPERIODID. Other periods use their real id, except week, month
		/// and year, which are shifted up by one: a week period with real id n is reported as n +
		/// 1.
		/// </summary>
		private int GetDrawLinePeriodID()
		{
			if (_currentPeriod.Equals(Periods.trend))
				return TRENDPERIODID;

			int periodID = _currentPeriod.GetRealId();

			if (_currentPeriod.Equals(Periods.week) || _currentPeriod.Equals(Periods.month) || _currentPeriod.Equals(Periods.year))
				periodID++;

			return periodID;
		}

		/// <summary>
		/// Drawings are shareable only for home futures, foreign exchange and option markets, and
		/// even there not for futures DIY indexes or arbitrage markets. Every other market gets
		/// false. security.Market is read without a null check, so a valid security is required.
		/// </summary>
		private void SetSecurityShareable()
		{
			if (_drawlineControl != null)
			{
				if (security.Market.IsHomeFutures() || security.Market.IsForeignExchange() || security.Market.IsOption())
				{
					//如果是主力指数则禁止共享
					if (security.IsFuturesDIYIndex() || security.Market.IsArbitrageMarket())
					{
						(_drawlineControl as IDrawLineControl).Shareable = false;
					}
					else
					{
						(_drawlineControl as IDrawLineControl).Shareable = true;
					}
				}
				else
				{
					(_drawlineControl as IDrawLineControl).Shareable = false;
				}
			}
		}

		/// <summary>
		/// This is async void, so callers cannot await it. The _screenShotWindowOpened flag is what
		/// blocks a second capture while one is running or its dialog is open.
		/// </summary>
		private async void StartScreenShotShare()
		{
			if (_screenShotWindowOpened == false)
			{
				// The action is logged before the size check, so refused attempts are logged as
				// well.
				CbasControl.SendActionInPage(28705, CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, "截图", "选择");
				// A collapsed icon means SetIconVisibility judged the chart too small or the page
				// unsuitable. In that case a warning tip asks the user to enlarge the chart, and
				// no capture happens.
				if (_screenShotIcon.Visibility == System.Windows.Visibility.Collapsed)
				{
					MessageTipWindowShow.GlobalTipShow("行情图表尺寸过小，请放大图表后截取", TipIconKeys.Warning);
					return;
				}

				_screenShotWindowOpened = true;
				_screenShotIcon.FillResouceKey = BrushKeys.C4;

				// Cross lines on the candle and trend groups are switched off for the capture.
				// Their previous states are kept here so they can be restored afterwards.
				bool candleCLVisible = false;
				bool trendCLVisible = false;
				if (_candleChartGroup != null)
				{
					candleCLVisible = (_candleChartGroup as IRefactoryChartGroup).is_have_cross_line;
					(_candleChartGroup as IRefactoryChartGroup).is_have_cross_line = false;
				}

				if (_trendChartGroup != null)
				{
					trendCLVisible = (_trendChartGroup as IRefactoryChartGroup).is_have_cross_line;
					(_trendChartGroup as IRefactoryChartGroup).is_have_cross_line = false;
				}

				// The K-line watermark is turned off in config before capturing. The 100 ms delay
				// lets that change take effect before the grid is rendered.
				var isOpenWaterMark = AppService.ConfigAccessor.Get<ChartShowConfig>().KLineWaterMarkVisible;

				if (isOpenWaterMark)
				{
					AppService.ConfigAccessor.SetProperty<ChartShowConfig, bool>(s => s.KLineWaterMarkVisible, false);
                    await Task.Delay(100);
				}

                // Both steps are awaited, so ControlGrid is captured while the watermark and cross
                // lines are still hidden.
                ScreenShotWindow _screenShotWindow = new ScreenShotWindow();
                await _screenShotWindow.SetScreentShotInfoAsync(security);
                await _screenShotWindow.SetScreenShot(ControlGrid);

				// The watermark is switched back on only if it was on before, which preserves the
				// user's setting.
				if (isOpenWaterMark)
				{
					AppService.ConfigAccessor.SetProperty<ChartShowConfig, bool>(s => s.KLineWaterMarkVisible, true);
				}

				if (_candleChartGroup != null)
				{
					(_candleChartGroup as IRefactoryChartGroup).is_have_cross_line = candleCLVisible;
				}
				if (_trendChartGroup != null)
				{
					(_trendChartGroup as IRefactoryChartGroup).is_have_cross_line = trendCLVisible;
				}

				// ShowDialog blocks until the window closes. Only after that are the icon colour
				// and the opened flag reset, allowing the next capture.
				_screenShotWindow.ShowDialog();

				_screenShotIcon.FillResouceKey = BrushKeys.C2;
				_screenShotWindowOpened = false;
			}
		}

		/// <summary>
		/// Creates the full-screen button in its "open" state and docks it on the right panel. Each
		/// click toggles between FullScreen and UnFullScreen.
		/// </summary>
		private void MakeFullScreenButton()
		{   
			this._fullscreenButton.Content = this._imgFullscreenOpen;
			this._fullscreenButton.Name = "全屏展开";
			this._fullscreenButton.ToolTip = "全屏展开";
			UpdateToolTipText();
			this._fullscreenButton.MouseLeftButtonUp += this._fullscreenButton_MouseLeftButtonUp;
			this._rightPanel.AddChild(this._fullscreenButton, Dock.Right);
		}

		/// <summary>
		/// Toggle used by the hotkey path; the mouse handler below performs the same toggle.
		/// </summary>
		private void OnFullScreenButtonDown()
		{
			if (this._isFullScreen)
				UnFullScreen();
			else
				FullScreen();
		}

        private void _fullscreenButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
			if (this._isFullScreen)
				UnFullScreen();
			else
				FullScreen();
		}		

		private void _leftButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// Collapsing is left to subscribers of LeftCollassed; with no subscriber the click
			// does nothing.
			LeftCollassed?.Invoke();
		}

		private void _rightButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			RightCollassed?.Invoke();
		}

		/// <summary>
		/// Returns early until MakeLeftCollassedButton has created the left button. It hides both
		/// collapse buttons, switches the button to the close image and "exit full screen" tooltip,
		/// and sends true to HandleFullScreenEvent subscribers.
		/// </summary>
		public void FullScreen()
		{
			if (this._leftButton == null)
				return;

			this._leftButton.Visibility = System.Windows.Visibility.Collapsed;
			this._rightButton.Visibility = System.Windows.Visibility.Collapsed;
			this._fullscreenButton.ToolTip = "退出全屏";
			UpdateToolTipText();
			this._fullscreenButton.Content = this._imgFullscreenClose;

			this._isFullScreen = true;					

			HandleFullScreenEvent?.Invoke(true);
		}

		/// <summary>
		/// Always restores the left button, but keeps the right button hidden while the F10 page is
		/// visible. Subscribers receive false.
		/// </summary>
		public void UnFullScreen()
		{
			this._leftButton.Visibility = System.Windows.Visibility.Visible;
			if (this._f10Page != null && this._f10Page.Visibility == System.Windows.Visibility.Visible)
				this._rightButton.Visibility = System.Windows.Visibility.Collapsed;
			else
				this._rightButton.Visibility = System.Windows.Visibility.Visible;

			this._fullscreenButton.ToolTip = "全屏展开";
			UpdateToolTipText();
			this._fullscreenButton.Content = this._imgFullscreenOpen;

			this._isFullScreen = false;

			HandleFullScreenEvent?.Invoke(false); 
		}

		private void MakeLeftCollassedButton()
		{
			// The left button gets the image pair in left-then-right order with 3-pixel side
			// margins; the right button uses the reverse order.
			_leftButton = new PrivotecSwitchIcon(this._ImageLeft, this._ImageRight, new Thickness(3, 0, 3, 0));

			this._leftButton.MouseLeftButtonUp += this._leftButton_MouseLeftButtonUp;
			this._leftButton.Name = "Quotation_LeftLayoutButton";

			this._chartTabBar.Children.Add(this._leftButton);
		}

        private void MakeRightCollapsedButton()
        {
            _rightButton = new PrivotecSwitchIcon(this._ImageRight, this._ImageLeft);

            this._rightButton.MouseLeftButtonUp += this._rightButton_MouseLeftButtonUp;
			this._rightButton.Name = "Quotation_RightLayoutButton";
			this._rightPanel.AddChild(this._rightButton, Dock.Right);
        }

		/// <summary>
		/// 获取当前周期
		/// </summary>
		/// <returns></returns>
		public Period GetCurrentPeriod()
		{
			// A visible candle group reports its own period, and a visible tick group reports
			// tick. Anything else, including F10 or the multi-period page, reports trend.
			if (_candleChartGroup != null && _candleChartGroup.IsVisible)
			{
				return (_candleChartGroup as IRefactoryChartGroup).module_period;
			}
			else if (_tickChartGroup != null && _tickChartGroup.IsVisible)
			{
				return  Periods.tick;
			}

			return Periods.trend;
		}

		/// <summary>
		/// 获取当前主图指标
		/// </summary>
		/// <returns></returns>
		public string GetSelectedMainDicator()
		{
			if (_candleChartGroup != null && _candleChartGroup.IsVisible)
			{
				return (_candleChartGroup as IChartGroupForMultiChart).GetSelectedMainDicator();
			}
			else if (_tickChartGroup != null && _tickChartGroup.IsVisible)
			{
				return (_tickChartGroup as IChartGroupForMultiChart).GetSelectedMainDicator();
			}

			// Falls back to the trend group without a null check, so that group must exist
			// whenever neither the candle nor the tick group is visible.
			return (_trendChartGroup as IChartGroupForMultiChart).GetSelectedMainDicator();
		}

		/// <summary>
		/// 改变页面
		/// </summary>
		public bool ChangePage(string code)
		{
			// Codes are tested in order. "05" toggles between trend and candle, and "10" selects
			// F10 unconditionally. Next, any code recognised as a period name selects that period,
			// followed by literal tab names and keyboard or double-click switches. Anything else
			// is tried as a period key.
			if (code == "05")
			{
				if (this.GetCurrentPeriod() == Periods.trend)
				{
					this.SetSelItemByCommand(QuotationBarCommand.CANDLE);
				}
				else
				{
					this.SetSelItemByCommand(QuotationBarCommand.TREND);
				}
			}
			else if (code == "10")
			{
				this.SetSelItemByCommand(QuotationBarCommand.F10);
			}
			else if (code.is_contans_period())
			{
				ChangePeriodTagByName(code);
			}
			else if (code == "CANDLE")
			{
				SetSelItemByCommand(QuotationBarCommand.CANDLE);
			}
			else if (code == "TREND")
			{
				SetSelItemByCommand(QuotationBarCommand.TREND);
			}
			else if (code == "MutilPeriod")
			{
				SetSelItemByCommand(QuotationBarCommand.MUTILPERIOD);
			}
			else if (code == "F10")
			{
				// Unlike "10", the named "F10" code is refused with false when the F10 tab is
				// hidden.
				if (this._f10Tag.Visibility == Visibility.Collapsed)
					return false;

				this.SetSelItemByCommand(QuotationBarCommand.F10);
			}
			else if (code == "F5" || code == "Enter" || code == "DoubleClick")
			{
				// From trend, these inputs open candle only if the candle tab is shown. From any
				// other period they return to trend.
				if (this.GetCurrentPeriod() == Periods.trend)
				{
					if (this._candleTag.Visibility == Visibility.Visible)
						SetSelItemByCommand(QuotationBarCommand.CANDLE);
				}
				else
				{
					if (code == "DoubleClick")
					{
						// A double-click while the candle group's menu cross line is shown returns
						// false without switching.
						if (this._candleChartGroup != null && (_candleChartGroup as IRefactoryChartGroup).menu_is_show_cross_line)
						{
							return false;
						}
					}
					SetSelItemByCommand(QuotationBarCommand.TREND);
				}
			}
			else
			{
				return this.ChangePeriodTagByKey(code);
			}

			return false;
		}

		private void SetSelItemByCommand(QuotationBarCommand command)
		{
            // Hidden buttons are skipped except when the command is F10, so F10 can be checked
            // even while its tab is collapsed.
            foreach (var item in _btnList)
            {
				if (item == null)
					continue;

                if (item.Visibility == Visibility.Visible || command == QuotationBarCommand.F10)
                {
                    QuotationBarCommandInfo info = item.Tag as QuotationBarCommandInfo;
                    if (info != null && info.command == command)
                    {
                        item.IsChecked = true;
						// For every command except TREND the method returns right after checking
						// the button. TREND is also passed to HadleQuotationBarCommamd with
						// _trendTag.
						if (command != QuotationBarCommand.TREND)
							return;
							
						HadleQuotationBarCommamd(this._trendTag);
						break;
					}
                }
            }
        }

		/// <summary>
		/// First matches code against the text of visible tab buttons, reading the inner Label's
		/// content when a button holds one.
		/// </summary>
		private void ChangePeriodTagByName(string code, bool isSetDefualt = true)
		{
			bool isShow = false;

			foreach (var item in _btnList)
			{
				if (item.IsVisible)
				{
					var comanndInfo =item;
					string itemStr = "";
					if (comanndInfo.Content is Label)
					{
						itemStr = (comanndInfo.Content as Label).Content.ToString();
					}
					else
					{
						itemStr = comanndInfo.Content.ToString();
					}
					if (code == itemStr)
					{
						isShow = true;
						item.IsChecked = true;
						break;
					}
				}
			}

			// With no matching button, the period drop-down is searched by period name. The
			// more-periods tag is pressed first if it is not already checked, and then the item is
			// selected.
			if (!isShow)
			{
				bool isFind = false;
				var itemlist = this._cmbPeriod.ItemsSource as List<PeriodItem>;
				if (itemlist != null)
				{
					foreach (var item in itemlist)
					{
						if (code == item.Period.name)
						{
							//判断"更多周期组件"按钮是否有按下
							if (this._cmbPeriodTag.IsChecked == false)
							{
								this.ClickPeriodTag();
							}
							this._cmbPeriod.SelectedItem = item;
							isFind = true;

							break;
						}
					}
				}
				// If neither search matches and isSetDefualt is true, the candle tab is checked as
				// a fallback.
				if (!isFind && isSetDefualt)
				{
					_candleTag.IsChecked = true;
				}
			}
		}

		public bool ChangePeriodTagByKey(string key)
		{
			// Key "08" is rejected outright.
			if (key == "08")
				return false;

            // The tab buttons are searched for this period key. On a miss they are reloaded with
            // LoadPeriodBtn and searched once more.
            bool isFind = SetSelectPeriodBtn(key);

            if (!isFind)
            {
                LoadPeriodBtn();
                isFind = SetSelectPeriodBtn(key);
            }

            // If the key is still missing, all tabs are unchecked. When the key belongs to a
            // period from GetAllPeiods, a candle command for it goes straight to
            // ChartTabBarSelectionChanged, flagged as a shortcut change if LinkageManager reports
            // one in progress.
            if (!isFind)
            {
                foreach (var tag in _btnList)
                {
                    tag.IsChecked = false;
                }
                foreach (var period in Helpers.GetAllPeiods(false, true))
                {
                    if (period.Key == key)
					{
						ChartTabBarSelectionChanged(new QuotationBarCommandInfo("", QuotationBarCommand.CANDLE, period), LinkageManager.GetInstance().IsShortKeyChangingPeriod);
						break;
					}
                }
            }
			return false;
		}

		/// <summary>
		/// 按Key设置选中的周期组
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		private bool SetSelectPeriodBtn(string key)
		{
			bool isFind = false;
			foreach (var tag in _btnList)
			{
				if (tag.Tag is QuotationBarCommandInfo)
				{
					QuotationBarCommandInfo info = tag.Tag as QuotationBarCommandInfo;
					// Only trend, candle and quotation buttons carry a period to compare. Buttons
					// with other commands or other Tag types are ignored, and the first match is
					// checked and ends the loop.
					if (info.command == QuotationBarCommand.TREND || info.command == QuotationBarCommand.CANDLE || info.command == QuotationBarCommand.QUOTATION)
					{
						if (info.period.Key == key)
						{						
							isFind = true;
							tag.IsChecked = true;
							break;
						}
					}
				}
			}
			return isFind;
		}

		/// <summary>
		/// 处理快捷键，键盘精灵
		/// </summary>
		private void FullScreenDisplayHotKey(object sender, KeyEventArgs e)
		{
			// Toggles full screen and consumes the key.
			OnFullScreenButtonDown();
			e.Handled = true;
		}

		private void PkPositionVisibleHotKey(object sender, KeyEventArgs e)
		{
			// Outside full screen it replays a left mouse-up on the right collapse button, reusing
			// that button's click handler. In full screen the key is left unhandled.
			if (!this._isFullScreen)
			{
				MouseButtonEventArgs args = new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left) { RoutedEvent = UIElement.MouseLeftButtonUpEvent };
				this._rightButton?.RaiseEvent(args);
				CbasControl.SendActionInPage(25045, new CbasKeyInput() { Ctrl_press = true, Key_value = 108 }, CbasMouseInput.NoneMouse, "盘口伸缩");
				e.Handled = true;
			}
		}

		private void TradeDrawLineHotKey(object sender, KeyEventArgs e)
		{
			// Forwards the hotkey with no extra argument, then logs the action with its key
			// combination.
			SendShortCutToChartGroup(HotkeyEnum.TradeDrawLine, null);
			CbasControl.SendActionInPage(25044, new CbasKeyInput() { Alt_press = true, Key_value = 112 }, CbasMouseInput.NoneMouse, "画线下单");
			e.Handled = true;
		}

		private void DrawLineWarningHotKey(object sender, KeyEventArgs e)
		{
			SendShortCutToChartGroup(HotkeyEnum.DrawLineWarning, null);
			CbasControl.SendActionInPage(25043, new CbasKeyInput() { Ctrl_press = true, Key_value = 123 }, CbasMouseInput.NoneMouse, "预警画线");
			e.Handled = true;
		}

		private void OpenDrawLineToolHotKey(object sender, KeyEventArgs e)
		{
			// Works only when F12 drawing is enabled and InitDrawlinePanel succeeds. If
			// configured, opening the panel also opens the community tab for the current security.
			// The panel is then toggled and the new state saved.
			if (this._f12KeyEnable && this.InitDrawlinePanel())
			{
				if (!this._drawlineControlBorder.IsVisible && AppService.ConfigAccessor.Get<ChartShowConfig>().OpenCommunityWhenEnterDrawline)
					AppService.ConsoleEvent.InvokeOpenCommunityTabEvent(true, security.Market.ToString(), security.Code.ToString());

				SetDrawLineContorlVisible(!this._drawlineControlBorder.IsVisible, true);
				CbasControl.SendActionInPage(25045, new CbasKeyInput() { Key_value = 123 }, CbasMouseInput.NoneMouse, "画线");
			}
			// The key is consumed even when the panel could not be toggled.
			e.Handled = true;
		}

		private void SecuritiesOfSuperpositionHotKey(object sender, KeyEventArgs e)
		{
			SendShortCutToChartGroup(HotkeyEnum.SecuritiesOfSuperposition, null);
			CbasControl.SendActionInPage(25045, new CbasKeyInput() { Alt_press = true, Key_value = 112 }, CbasMouseInput.NoneMouse, "叠加品种");
			e.Handled = true;
		}

		private void SwitchKLineMainTargetHotKey(object sender, KeyEventArgs e)
		{
			SendShortCutToChartGroup(HotkeyEnum.SwitchKLineMainTarget, null);
			CbasControl.SendActionInPage(25047, new CbasKeyInput() { Ctrl_press = true, Key_value = 107 }, CbasMouseInput.NoneMouse, "切换主图指标", "正向");
			e.Handled = true;
		}

		private void ReverseSwitchKLineMainTargetHotKey(object sender, KeyEventArgs e)
		{
			SendShortCutToChartGroup(HotkeyEnum.ReverseSwitchKLineMainTarget, null);
			CbasControl.SendActionInPage(25047, new CbasKeyInput() { Ctrl_press = true, Key_value = 109 }, CbasMouseInput.NoneMouse, "切换主图指标", "反向");
			e.Handled = true;
		}

		private void SwitchKLineAssistantTargetHotKey(object sender, KeyEventArgs e)
		{
			SendShortCutToChartGroup(HotkeyEnum.SwitchKLineAssistantTarget, null);
			CbasControl.SendActionInPage(25046, new CbasKeyInput() { Key_value = 36 }, CbasMouseInput.NoneMouse, "切换副图指标", "正向");
			e.Handled = true;
		}

		private void ReverseSwitchKLineAssistantTargetHotKey(object sender, KeyEventArgs e)
		{
			SendShortCutToChartGroup(HotkeyEnum.ReverseSwitchKLineAssistantTarget, null);
			CbasControl.SendActionInPage(25046, new CbasKeyInput() { Key_value = 35 }, CbasMouseInput.NoneMouse, "切换副图指标", "反向");
			e.Handled = true;
		}

		private void HideMainTargetHotKey(object sender, KeyEventArgs e)
		{
			// This handler and the next four forward their hotkey without logging an action.
			SendShortCutToChartGroup(HotkeyEnum.HideMainTarget, null);
			e.Handled = true;
		}

		private void HideAssistantTargetHotKey(object sender, KeyEventArgs e)
		{
			SendShortCutToChartGroup(HotkeyEnum.HideAssistantTarget, null);
			e.Handled = true;
		}

		private void ChangeMAShowHotKey(object sender, KeyEventArgs e)
		{
			SendShortCutToChartGroup(HotkeyEnum.ChangeMAShow, null);
			e.Handled = true;
		}

		private void DeleteFavouritePageHotKey(object sender, KeyEventArgs e)
		{
			SendShortCutToChartGroup(HotkeyEnum.DeleteFavouritePage, null);
			e.Handled = true;
		}

		private void InsertFavouritePageHotKey(object sender, KeyEventArgs e)
		{
			SendShortCutToChartGroup(HotkeyEnum.InsertFavouritePage, null);
			e.Handled = true;
		}

		private void GroupReturnBackListHotKey(object sender, KeyEventArgs e)
		{
			// A sender equal to this group is passed on as null, so SendShortCutToChartGroup
			// receives either a foreign sender or null.
			if (sender == this)
				sender = null;
			if (e.Key == Key.Escape)
			{
				SendShortCutToChartGroup(HotkeyEnum.BACK_CANCEL_LIST, sender);
				// Escape is marked handled only for a real routed event; a KeyEventArgs without
				// RoutedEvent is left as it is.
				if (e.RoutedEvent != null)
					e.Handled = true;
			}
			else if (e.Key == Key.Back)
			{
				// Back is always consumed after being forwarded as BACK_MAIN.
				SendShortCutToChartGroup(HotkeyEnum.BACK_MAIN, sender);
				e.Handled = true;
			}
		}

		private void FuquanHotKey(KeyEventArgs e, HotkeyEnum hotkeyEnum)
		{
			// Every price-adjustment hotkey is sent as DFQ_TOGGLE, with the specific hotkeyEnum
			// passed as the extra argument.
			SendShortCutToChartGroup(HotkeyEnum.DFQ_TOGGLE, hotkeyEnum);
			e.Handled = true;		
		}
	}
}
