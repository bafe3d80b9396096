/*
 * Hosts the trade area: a 30-pixel title bar above the trade widget, with an account-analysis
 * loading overlay stacked over both. It also routes messages arriving from the API controller. On
 * first load it runs a fixed sequence: settlement confirmation, broker notices, company notice,
 * the action chosen by the start type, then optional account analysis. The settlement, notice and
 * analysis steps run again whenever the main broker account changes. Incoming messages are sent by
 * MsgType to window openers, toggles and query events, many of them on the UI dispatcher, and
 * flags for first load, first main-window show and a pending price-type order box stop repeated
 * work.
 */
using Flight.API;
using Flight.Base;
using Flight.BusinessModule;
using Flight.Product.AccountAnalyze;
using Flight.Product.CustomControls;
using Flight.Sdk;
using Flight.Sdk.Business.AccountAnalyze;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Jalsavan.Sdk;

namespace Flight.Product
{
    /// <summary>
    /// The constructor registers the instance in AppManager, so other code reaches it from there.
    /// Dispose must be called to detach it from the controller, trader-manager and analysis-manager
    /// events, since those application-wide sources hold delegates to it.
    /// </summary>
    class TradeMainWidget : Controls.Widget, IDisposable, IHotKeyboardGlobal
    {
        #region private filed
        /// <summary>
        /// Host for the trade widget in the lower row of the layout built by GetMainContentPanel.
        /// </summary>
        private Grid widgetContent;
        /// <summary>
        /// Internal so other code can reach it; RepairReq messages are also forwarded straight to
        /// it.
        /// </summary>
        internal TitleBarWidget TradeTitleBar;
        internal TradeWidget TradeWidget;
        /// <summary>
        /// Set on first load when the start type is OrderBoxWithPriceType and cleared once
        /// ShowFormBeforeMain has opened that order box. While it is true, OrderBoxReq messages are
        /// dropped.
        /// </summary>
        private bool _isOpenPriceBoxWithPriceType;
        /// <summary>
        /// Guards the Loaded handler, because WPF raises Loaded again each time the element
        /// re-enters a visual tree.
        /// </summary>
        private bool _isFirstLoad;
        /// <summary>
        /// Loading overlay placed over the content; only OnProcessingChanged switches its
        /// visibility.
        /// </summary>
        private Border _borderLayout;
        /// <summary>
        /// Stays true until the first TrdMainWindow request has been handled in ShowHideFuncWindow,
        /// so the embedded title-bar setup can run at most once.
        /// </summary>
        private bool firstShowMain;
        #endregion

        #region public member

        public Action<HotkeyEnum, object, KeyEventArgs> PreviewKeyDownAction { get; set; }
        public Action<HotkeyEnum, object, KeyEventArgs> KeyDownAction { get; set; }

        /// <summary>
        /// Raised with WindowState.Normal when the title bar is double-clicked; the subscriber
        /// decides what restoring means.
        /// </summary>
        public event Action<WindowState> SetWindowState;
        #endregion

        #region Init
        public TradeMainWidget()
        {
            widgetContent = new Grid() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch };
            TradeTitleBar = new TitleBarWidget() { Height = 30, HorizontalAlignment = HorizontalAlignment.Stretch };
            TradeWidget = new TradeWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch };
            _isFirstLoad = true;
            firstShowMain = true;

            // For the HC product the widget takes the application's resource dictionary and a font
            // size of 12, so its controls resolve the shared styles.
            if (ApiController.Instance.ProductType == ProductType.HC)
            {
                this.Resources = Application.Current.Resources;
                this.FontSize = 12;
            }

            // Registered globally before any handler is wired, so code that looks up AppManager's
            // TradeMainWidget finds this instance.
            AppManager.GetInstance().TradeMainWidget = this;
            // A resource reference rather than a fixed brush, so the background follows the F1
            // brush if that resource is replaced.
            this.SetResourceReference(Control.BackgroundProperty, Privotec.UI.BrushKeys.F1);

            Grid parentGrd = new Grid();
            _borderLayout = CustomHelper.GetAccountAnalyzeLayout();

            // Child order matters: the overlay is added after the main panel, so in the shared
            // Grid cell it draws on top of the content while visible.
            parentGrd.Children.Add(GetMainContentPanel());
            parentGrd.Children.Add(_borderLayout);

            this.Content = parentGrd;

            // Startup work waits for Loaded so it runs once the widget is in a loaded visual tree.
            Loaded += TradeMainWidget_Loaded;
            TradeTitleBar.MouseLeftButtonDown += TradeTitleBar_MouseLeftButtonDown;
            // These three subscriptions to application-wide sources are the ones Dispose removes;
            // the trader-manager service must already be registered in AppService when the
            // constructor runs.
            ApiController.Instance.OnApiControllerReceiveMsg += Provider_OnReceivePrivotecMsg;
            AppService.GetService<ITradeCallerManagerService>().MainTraderChanged += TradeCallerManager_MainTraderChanged;
            AccountAnalyzeManager.Instance.IsProcessingChanged += OnProcessingChanged;
        }

        /// <summary>
        /// Runs the login-time checks again for a newly selected main account. Settlement
        /// confirmation and notices are awaited in that order, then analysis may start, and finally
        /// stop and condition orders are queried again. A null account ends the handler with
        /// nothing done.
        /// </summary>
        private async void TradeCallerManager_MainTraderChanged(BrokerAccount brokerAccount)
        {
            if (brokerAccount == null)
                return;

            await ShowSettlement(brokerAccount);
            await ShowNotify(brokerAccount);

            // 账户变化成功之后 启动账户分析 当前启动方式不是启动客户端直接="启动账户分析"
            if (UserManager.Current.CurrentStartType == StartType.StartAccountAnalyze || (AppService.ConfigAccessor.Get<ChartShowConfig>().CandleBSMarkSwitchs.TryGetValue(brokerAccount.AccountID, out var isOpen) && isOpen))
            {
                // Analysis runs in the background unless the start type itself asked for account
                // analysis. For example, a normal start with the account's candle mark switch on
                // passes true, so no loading overlay appears.
                StartAccountAnalyze(UserManager.Current.CurrentStartType != StartType.StartAccountAnalyze);
            }

            // 账户变化查询止损止盈单
            AppService.ConsoleEvent.InvokeQryStopInfoToParent();
            // 账户变化查询条件单
            AppService.ConsoleEvent.InvokeQryConditionInfoToParent();
        }

        private void TradeTitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The left button must still be down and ClickCount must be 2, so only a left
            // double-click restores the window.
            if (Mouse.LeftButton == MouseButtonState.Pressed && e.ClickCount == 2)
                this.SetWindowState?.Invoke(WindowState.Normal);
        }

        /// <summary>
        /// Handles hotkeys that arrive as HotKeyReq messages. Close and the number keys are passed
        /// on through ConsoleEvent only while this widget is visible, and close only for HC. The
        /// condition, stop-loss and setting keys open their windows whatever the visibility, using
        /// the current main broker account.
        /// </summary>
        private void OnTradeShortCutFromQuote(HotkeyEnum hotkeyEnum)
        {
            switch (hotkeyEnum)
            {
                case HotkeyEnum.CloseTradeMainWindow:
                    if (IsVisible && ApiController.Instance.ProductType == ProductType.HC)
                    {
                        AppService.ConsoleEvent.InvokeTradeShortCut(hotkeyEnum);
                    }
                    break;
                case HotkeyEnum.NumberOne:
                case HotkeyEnum.NumberTwo:
                case HotkeyEnum.NumberThree:
                case HotkeyEnum.NumberFour:
                case HotkeyEnum.NumberSix:
                case HotkeyEnum.NumberSeven:
                case HotkeyEnum.NumberEight:
                    if (IsVisible)
                    {
                        AppService.ConsoleEvent.InvokeTradeShortCut(hotkeyEnum);
                    }
                    break;
                case HotkeyEnum.TradeCondition:
                    {
                        var user = AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount();
                        AppService.GetService<IConditionInteractHelperService>().ShowConditionWindow("", user, null, false);
                        //打点
                        CbasCenter.SendCbas(25063, FKeyInput.ThreeKey, FMouseInput.None, new string[] { "三键下单", "条件单" });
                    }
                    break;
                case HotkeyEnum.TradeStopLoss:
                    {
                        var user = AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount();
                        StopLossOpenWindow.ShowStopLossOpenWindow(user);

                        //打点
                        CbasCenter.SendCbas(25065, FKeyInput.ThreeKey, FMouseInput.None, new string[] { "三键下单", "止损开仓" });
                    }
                    break;
                case HotkeyEnum.TradeSetting:
                    {
                        AppService.GetService<IWindowManageService>().ShowTradeSettingWindow(null);
                    }
                    break;
            }
        }

        /// <summary>
        /// Only the first Loaded event does anything. The start type is read here, before
        /// ShowFormBeforeMain is queued, so the price-type guard is already set when order-box
        /// messages start arriving.
        /// </summary>
        private void TradeMainWidget_Loaded(object sender, RoutedEventArgs e)
        {
            if (!_isFirstLoad)
                return;

            _isFirstLoad = false;

            if (UserManager.Current.CurrentStartType == StartType.OrderBoxWithPriceType)
                _isOpenPriceBoxWithPriceType = true;

            // InvokeAsync queues the startup sequence behind the current load pass instead of
            // running it inside the handler. The operation is not awaited, so Loaded returns at
            // once.
            Dispatcher.InvokeAsync(ShowFormBeforeMain);
        }

        /// <summary>
        /// The first flag means analysis is processing. (true, false) shows the overlay; (true,
        /// true) and any (false, …) hide it. The change goes through the application dispatcher
        /// because the border may only be touched on its UI thread.
        /// </summary>
        private void OnProcessingChanged(bool obj, bool isBackgroundAnalyze)
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                // 只有非后台账户分析显示加载层 否则无法看到账户二次分析结果 2024-05-21 
                _borderLayout.Visibility = obj && !isBackgroundAnalyze ? Visibility.Visible : Visibility.Collapsed;
            });
        }

        /// <summary>
        /// Two rows: a fixed 30-pixel row that matches the title bar's Height, and a star row that
        /// takes the remaining height for the content grid.
        /// </summary>
        private Grid GetMainContentPanel()
        {
            Grid parentGrid = new Grid();
            parentGrid.HorizontalAlignment = HorizontalAlignment.Stretch;
            parentGrid.VerticalAlignment = VerticalAlignment.Stretch;
            parentGrid.AddRows(new GridLength(30, GridUnitType.Pixel), new GridLength(1, GridUnitType.Star));

            parentGrid.AddChild(TradeTitleBar, 0, 0);
            parentGrid.AddChild(widgetContent, 0, 1);

            widgetContent.Children.Add(TradeWidget);

            return parentGrid;
        }
        #endregion

        #region ShowForm
        /// <summary>
        /// Each step is awaited in turn, so the modal settlement dialog and notice handling finish
        /// before the start-type window opens. Any exception stops the remaining steps and is
        /// logged; nothing is rethrown from this async void method.
        /// </summary>
        private async void ShowFormBeforeMain()
        {
            try
            {
                await ShowSettlement(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount());

                await ShowNotify(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount());


                //处理软交易商公告
                // The company notice is shown only when the main account's company is in
                // CompanyCollection. The start-mode action and account analysis run either way.
                if (CompanyCollection.Companies.Find(x => x.CompanyID == AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount()?.CompanyID) != null)
                    await QuerySupport.HandleCompanyNotice(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount(), NewProtocol.CurrentToken.Info.Account);

                // Opens the window or performs the action chosen by the start type the client was
                // launched with. Start types not listed here do nothing at this point.
                switch (UserManager.Current.CurrentStartType)
                {
                    case StartType.PasswordChnageWithOrderBox:
                        SettleQryAndMfyPwdWindow window1 = new SettleQryAndMfyPwdWindow(AppManager.GetInstance().ParentWindow, AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount());
                        window1.Show();
                        break;
                    case StartType.TranferWithOrderBox:
                        TranferAccountWindow window3 = new TranferAccountWindow(AppManager.GetInstance().ParentWindow, AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount());
                        window3.Show();
                        break;
                    case StartType.OrderBoxWithPriceType:
                        // OtherParentArg carries the comma-separated order-box fields that
                        // ShowOrderBox splits and checks.
                        ShowOrderBox(UserManager.Current.OtherParentArg);
                        //不可省略 2014 01 08 解决在登录完成之后报价行情三键已经正常放行但是下单的价格选择器是开关状态会造成无限循环的问题 
                        _isOpenPriceBoxWithPriceType = false;
                        break;
                    case StartType.CFMMCWithOrderBox:
                        CFMMCWindow window2 = new CFMMCWindow(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount(), null);
                        window2.Show();
                        break;
                    case StartType.WithLogin:
                        // For a WithLogin start the controller is sent the text "True" under
                        // MsgType.WithLogin.
                        ApiController.Instance.SendAsync(MsgType.WithLogin, "True");
                        break;
                    case StartType.TradeWithTwoOpen:
                        ShowTwoOpenBox("");
                        break;
                    case StartType.CreateRepositionWithOrderBox:
                        ShowCreateRepositionWindow();
                        break;
                    case StartType.KeyboardOrder:
                        CustomHelper.OpenKeyBoardOrderWindow(1, true);
                        break;
                    case StartType.MouseOrder:
                        CustomHelper.OpenMouseOrderWindow();
                        break;
                    case StartType.QryForQuote:
                        ShowQryForQuote();
                        break;
                    case StartType.Trade:
                        AppManager.GetInstance().TradeMainWindow.Show();
                        break;
                    case StartType.ConditionLineSet:
                        AppService.GetService<IConditionInteractHelperService>().OpenConditionLineSetWin(UserManager.Current.OtherParentArg);
                        break;
                    case StartType.ShowAccountAnalyze:
                        AccountAnalyzeWindow.ShowAccountAnalyzeWindow(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount(), null, true, false);
                        break;
                    case StartType.TrendBSMark:
                        RequestTrendBSMark();
                        break;
                    case StartType.PlanForOrder:
                        AppService.GetService<ITradeEntryService>().ShowArbitrageOrderWindow(null);
                        break;
                }
                // isBsOpen is the stored candle mark switch for the main account. Analysis starts
                // when the start type requests it or when that switch is on, and runs in the
                // background in the second case.
                bool isBsOpen;
                if (UserManager.Current.CurrentStartType == StartType.StartAccountAnalyze || (AppService.ConfigAccessor.Get<ChartShowConfig>().CandleBSMarkSwitchs.TryGetValue(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount().AccountID, out isBsOpen) && isBsOpen))
                {
                    StartAccountAnalyze(UserManager.Current.CurrentStartType != StartType.StartAccountAnalyze);
                }
            }
            catch (Exception ex)
            {
                // The error is logged under the method's qualified name; the widget stays up
                // without the remaining startup steps.
                APMLogger.AddTradeExceptionAndLocal(ex, nameof(TradeMainWidget) + "." + nameof(ShowFormBeforeMain), ex.ToString());
            }
        }

        /// <summary>
        /// Keeps an XML record named Notice under FutureData in the base directory: the last login
        /// trading day per account, and notices grouped by broker counter and dated by trading day.
        /// It returns early, without writing, when the account already logged in this trading day
        /// or when the counter already has a notice dated today. Otherwise it fetches notices,
        /// merges the new ones, shows the window if the counter has any stored notices, and saves
        /// the file.
        /// </summary>
        private async Task ShowNotify(BrokerAccount brokerAccount)
        {
            string path = ApplicationHelper.BaseDirectory;
            path = System.IO.Path.Combine(path, "FutureData");
            NoticeInfo noticeInfo;
            try
            {
                noticeInfo = XmlFileHelper.XmlDeserialize<NoticeInfo>(path, "Notice");
                if (noticeInfo == null)
                {
                    noticeInfo = new NoticeInfo();
                }
                // The trading day from TradeHelper, formatted yyyyMMdd, is the date key for login
                // records and notices.
                DateTime currTradeDay = await TradeHelper.GetCurrentTradeDay("210000");
                string tradeDay = currTradeDay.ToString("yyyyMMdd");
                if (!string.IsNullOrEmpty(noticeInfo.LastClearDate))
                {
                    DateTime lastClearDate = DateTime.ParseExact(noticeInfo.LastClearDate, "yyyyMMdd", null);
                    // Whole-month difference that ignores days and is measured from DateTime.Now.
                    // A clear date in month 8 and a current month 2 of the following year give 12
                    // + 2 − 8 = 6, so the whole record is discarded and restarted with today's
                    // trading day as its clear date.
                    int month = (DateTime.Now.Year - lastClearDate.Year) * 12 + DateTime.Now.Month - lastClearDate.Month;
                    if (month >= 6)
                    {
                        noticeInfo = new NoticeInfo();
                        noticeInfo.LastClearDate = tradeDay;
                    }
                }
                if (noticeInfo.LastLoginList == null)
                {
                    noticeInfo.LastLoginList = new List<LastLoginInfo>();
                }
                // Accounts are matched by AccountID. A new account is recorded with today's
                // trading day, and an account already recorded today ends the method, so notices
                // open at most on the first login of a trading day.
                LastLoginInfo lastLogin = noticeInfo.LastLoginList.Find(item => item.LastLoginAccount.Equals(brokerAccount.AccountID));
                if (lastLogin == null)
                {
                    lastLogin = new LastLoginInfo(tradeDay, brokerAccount.AccountID);
                    noticeInfo.LastLoginList.Add(lastLogin);
                }
                else
                {
                    if (lastLogin.LastLoginDate.Equals(tradeDay))
                    {
                        return;
                    }
                    // The new login date is changed in memory only; it reaches the file only if
                    // the method gets to the save at the end.
                    lastLogin.LastLoginDate = tradeDay;
                }

                // Notices are grouped by the counter's name, so every account on the same counter
                // shares one notice list.
                Counter counter = CompanyCollection.GetCounter(brokerAccount);

                BrokerNotice brokerNotice = noticeInfo.BrokerNoticeList.Find(item => item.BrokerName.Equals(counter.CounterName));
                if (brokerNotice == null)
                {
                    brokerNotice = new BrokerNotice();
                    brokerNotice.BrokerName = counter.CounterName;
                    noticeInfo.BrokerNoticeList.Add(brokerNotice);
                }
                // A stored notice dated today means this counter's notices were already fetched
                // today, so the method returns without fetching or showing anything.
                Notice notice = brokerNotice.NoticeList.Find(x => x.NoticeDate.Equals(tradeDay));
                if (notice == null)
                {
                    var noticeResult = await AppService.GetService<ITradeCallerService>().GetNoticeInfo(brokerAccount);
                    // A failed, null or empty result adds nothing, but the window can still open
                    // below for notices stored on earlier days.
                    if (!noticeResult.IsError && noticeResult.Data != null && noticeResult.Data.Count != 0)
                    {
                        foreach (string str in noticeResult.Data)
                        {
                            if (!string.IsNullOrWhiteSpace(str))
                            {
                                var currentNotice = str;
                                // 宏汇通道，通知处理换行
                                if (counter.CounterType == CounterType.MACRO_HUI)
                                    { currentNotice = currentNotice.Replace("^", "\r\n"); }
                                
                                // The duplicate check ignores CR and LF: a stored "A\r\nB" matches
                                // an incoming "AB", so the same text with different line breaks is
                                // kept once, under its first date.
                                if (brokerNotice.NoticeList.Find(x => x.Content.Replace("\r", "").Replace("\n", "").Equals(currentNotice.Replace("\r", "").Replace("\n", ""))) == null)
                                {
                                    Notice newNotice = new Notice();
                                    newNotice.NoticeDate = tradeDay;
                                    newNotice.Content = currentNotice;
                                    brokerNotice.NoticeList.Add(newNotice);
                                }
                            }
                        }
                    }
                    // The window gets the whole record, not just today's additions. It is shown
                    // non-modally, so the save below runs at once.
                    if (brokerNotice.NoticeList.Count != 0)
                    {
                        //第一次登陆，弹出
                        NoticeWindow window = new NoticeWindow(AppManager.GetInstance().ParentWindow, noticeInfo, brokerAccount);
                        window.Show();
                    }
                }
                else
                {
                    return;
                }
                // Reached only on the fetch path; both early returns above leave the file
                // unchanged.
                string strXml = XmlFileHelper.XmlSerialize(noticeInfo);
                XmlFileHelper.WriteXml(path, "Notice", strXml);
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, nameof(TradeMainWidget) + "." + nameof(ShowNotify), ex.ToString());
            }
        }

        /// <summary>
        /// Asks the trade service for the settlement confirmation state. When ErrorNo is 0 and Data
        /// is negative, it fetches the last trading day's settlement text, passes it to the
        /// account-analysis parser and shows it in a modal confirmation window. Declining
        /// confirmation runs RestartProgram.
        /// </summary>
        private async Task ShowSettlement(BrokerAccount account)
        {
            try
            {
                ResultInfo<int> resInfo = await AppService.GetService<ITradeCallerService>().GetSettlementInfoConfirm(account);
                if (resInfo.ErrorNo == 0 && resInfo.Data < 0)
                {
                    // The trading day comes from TradeHelper and is converted to an int in
                    // yyyyMMdd form for the request.
                    DateTime dateTime = await TradeHelper.GetLastTradeDay("170000");
                    var arg = new GetSettlementInfoArg
                    {
                        TradingDay = Convert.ToInt32(dateTime.ToString("yyyyMMdd")),
                        BrokerAccount = AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount()
                    };

                    var settlementInfo = await AppService.GetService<ITradeCallerService>().GetSettlementInfo(arg);

                    // An error or blank text ends the method quietly, with no parse and no window.
                    if (settlementInfo.IsError || string.IsNullOrWhiteSpace(settlementInfo.Data))
                        return;

                    SettlementConfirmWindow window = new SettlementConfirmWindow(settlementInfo.Data, account);

                    // 结算文件在账户分析lua中解析
                    using (var parseLua = new AccountAnalyzeLuaParse())
                    {
                        await parseLua.ParseSettlement(account, settlementInfo.Data, dateTime, true);
                    }

                    // Subscribed before ShowDialog, which blocks until the window closes, so the
                    // restart handler is in place for the whole dialog.
                    window.UnConfirmSettlement += RestartProgram;
                    window.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, nameof(TradeMainWidget) + "." + nameof(ShowSettlement), ex.ToString());
            }
        }

        /// <summary>
        /// For HC every window is closed and a fresh login window opens in the same process.
        /// Otherwise the main window is minimized, the same executable starts again with the launch
        /// arguments, and this instance closes all its windows.
        /// </summary>
        private void RestartProgram()
        {
            if (ApiController.Instance.ProductType == ProductType.HC)
            {
                AppManager.GetInstance().CloseAll();
                LoginWindow window1 = new LoginWindow(null, null, StartType.Default);
                window1.Show();
            }
            else
            {
                AppManager.GetInstance().TradeMainWindow.WindowState = System.Windows.WindowState.Minimized;
                string fileName = Process.GetCurrentProcess().MainModule.FileName;
                string args = null;
                if (UserManager.Current.ProgramArgs != null && UserManager.Current.ProgramArgs.Length != 0)
                {
                    foreach (string arg in UserManager.Current.ProgramArgs)
                    {
                        args += " " + arg;
                    }
                    // Each argument is appended after a space and then the leading space is
                    // dropped: {"a","b"} gives " a b" and then "a b". With no arguments, args
                    // stays null and the new process starts without any.
                    args = args.Substring(1, args.Length - 1);
                }
                Process.Start(fileName, args);
                AppManager.GetInstance().CloseAll();
            }
        }

        /// <summary>
        /// Needs exactly five comma-separated fields; a blank string or any other count is ignored
        /// without a message. Point-price ordering must be on in the trade settings, otherwise a
        /// prompt appears and nothing opens.
        /// </summary>
        private void ShowOrderBox(string arg)
        {
            if (string.IsNullOrWhiteSpace(arg))
            {
                return;
            }
            //PriceType,HoverMinute,Direction,Offset,ForceCloseReason
            string[] args = arg.Split(',');
            if (args.Length != 5)
            {
                return;
            }

            if (!AppService.ConfigAccessor.GetProperty((TradeSettings s) => s.Common.PlaceAnOrder))
            {
                DialogWindowShow.OnlyLeftButtonShow("点价下单未开启，请到下单设置界面开启！", AppManager.GetInstance().TradeMainWindow, null, "提示", true);
                return;
            }

            double hoverMinute = 0;
            double volume = 0;
            // A failed parse leaves 0, so "abc,2,x,y,z" gives 0 and 2. Fields three to five are
            // passed through as strings.
            double.TryParse(args[0], out hoverMinute);
            double.TryParse(args[1], out volume);
            // Only one order box is kept: an open one is updated with the full raw argument string
            // instead of opening a second window.
            OrderBoxWindow window = AppManager.GetInstance().GetOpenedWin<OrderBoxWindow>();
            if (window == null)
            {
                window = new OrderBoxWindow(hoverMinute, volume, args[2], args[3], args[4]);
                window.Show();
            }
            else
            {
                window.UpdateBox(arg);
            }
        }

        /// <summary>
        /// Toggle. It opens the two-side window for the given code, using the main code's display
        /// code when the argument is blank. If the window is already open it closes it, and the
        /// code is not used.
        /// </summary>
        private void ShowTwoOpenBox(string displayCode)
        {
            if (string.IsNullOrWhiteSpace(displayCode))
            {
                displayCode = UserManager.Current.MainCode.DisplayCode;
            }
            OpenTwoSideWindow win = AppManager.GetInstance().GetOpenedWin<OpenTwoSideWindow>();
            if (win == null)
            {
                win = new OpenTwoSideWindow(AppManager.GetInstance().ParentWindow, displayCode);
                win.Show();
            }
            else
            {
                win.Close(); //已是双开对锁用户 关闭合约对锁
            }
        }

        /// <summary>
        /// When the window is absent, StopOrderSign.Process must succeed before it opens; a failure
        /// shows its message as a tip unless ErrorNo is -10, which stays silent. An open window is
        /// restored if minimized and closed otherwise.
        /// </summary>
        private async Task ShowCreateRepositionWindow()
        {
            CreateRepositionWindow window = AppManager.GetInstance().GetOpenedWin<CreateRepositionWindow>();
            if (window == null)
            {
                ResultInfo res = await StopOrderSign.Process(2, AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount());
                if (res.IsError)
                {
                    if (res.ErrorNo != -10)
                        MessageTipWindowShow.GlobalTipShow(res.ErrorMsg, TipIconKeys.Fail, null, 3);
                    return;
                }

                window = new CreateRepositionWindow();
                window.Show();
            }
            else //已是下单界面 2014 10 13
            {
                if (window.WindowState == WindowState.Minimized)
                {
                    window.WindowState = WindowState.Normal;
                }
                else
                {
                    window.Close();
                }
            }
        }

        /// <summary>
        /// Toggle for the quote query window, which is named after QueryConfigsManager's
        /// ForQuoteWindow entry.
        /// </summary>
        private void ShowQryForQuote()
        {
            QryForQuoteWindow window = AppManager.GetInstance().GetOpenedWin<QryForQuoteWindow>();
            if (window == null)
            {
                window = new QryForQuoteWindow(AppManager.GetInstance().ParentWindow, QueryConfigsManager.QueryWidgetName.ForQuoteWindow.ToString());
                window.Show();
            }
            else //已是下单界面 2014 10 13
            {
                window.Close();
            }
        }

        /// <summary>
        /// Builds the symbol from the contract string through Code_F and sends it for the main
        /// account. With ConfigureAwait(false) the continuation may run off the UI thread; nothing
        /// after the await touches the UI.
        /// </summary>
        private async Task SendForQuote(string contract)
        {
            var code = new Code_F(contract);
            var arg = new SymbolInfo
            {
                Symbol = code.InstrumentId,
                Exchange = code.Exchange,
                BrokerAccount = AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount()
            };
            await AppService.GetService<ITradeCallerService>().SendForQuote(arg).ConfigureAwait(false);
        }
        #endregion

        #region event
        /// <summary>
        /// Entry point for every controller message. Some cases move to the dispatcher here, some
        /// inside their handler, and some run on the calling thread. Unknown types are ignored, and
        /// any exception is logged as a quote exception instead of being rethrown.
        /// </summary>
        public async void Provider_OnReceivePrivotecMsg(MsgType msgType, string msg)
        {
            try
            {
                switch (msgType)
                {
                    case MsgType.FTIReq:
                    case MsgType.TradeMgrReq:
                        // The DispatcherOperation from BeginInvoke is awaited, so the handler
                        // resumes only after ShowHideFuncWindow has run on the UI thread.
                        await this.Dispatcher.BeginInvoke(new Action<string, MsgType>(ShowHideFuncWindow), msg, msgType);
                        break;
                    case MsgType.ActionCenter:
                        CloseWindow(msg);
                        break;
                    case MsgType.PositionReq:
                    case MsgType.OpenInfoReq:
                    case MsgType.OrderReq:
                    case MsgType.StopReq:
                        HandleConditionRequest(msgType, msg);
                        break;
                    case MsgType.RepairReq:
                        TradeTitleBar.Provider_OnReceivePrivotecMsg(msgType, msg);
                        break;
                    case MsgType.HotKeyReq:
                        await this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // Enum.TryParse needs the text to be a HotkeyEnum name or number;
                            // anything else is dropped.
                            if (Enum.TryParse(msg, out HotkeyEnum hotkeyEnum))
                            {
                                OnTradeShortCutFromQuote(hotkeyEnum);
                            }
                        }));
                        break;
                    case MsgType.ConditionLineOpenSwitch: //打开条件单关联界面
                        // Invoke, unlike the BeginInvoke cases, blocks the caller until the
                        // line-set window has been opened.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            AppService.GetService<IConditionInteractHelperService>().OpenConditionLineSetWin(msg);
                        }));
                        break;
                    case MsgType.ConditionWindowChange: //打开或关闭条件单下单面板
                        HandleConditionWindow(msg);
                        break;
                    case MsgType.ConditionLineCodeChange: //切换合约
                        HandelConditionLineCode(msg);
                        break;
                    case MsgType.ConditionLineStatusChange: //更改条件单下单界面
                        HandleConditionLineStatus(msg);
                        break;
                    case MsgType.OrderBoxReq:
                        await this.Dispatcher.BeginInvoke(new Action<string>((message) =>
                        {
                            // The flag is read on the UI thread when the queued action runs, so
                            // requests arriving while the start-type order box is still pending
                            // are dropped.
                            if (!_isOpenPriceBoxWithPriceType)
                            {
                                ShowOrderBox(message);
                            }
                        }), msg);
                        break;
                    case MsgType.TwoOpenBoxReq:
                        await this.Dispatcher.BeginInvoke(new Action<string>((message) =>
                        {
                            ShowTwoOpenBox(message);
                        }), msg);
                        break;
                    case MsgType.CreateRepositionReq:
                        await this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            ShowCreateRepositionWindow();
                        }));
                        break;
                    case MsgType.KeyboardOrder:
                        // The message text is not used; the keyboard-order window opens with the
                        // same arguments as the KeyboardOrder start type. The telemetry label
                        // depends on CompanyCollection.IsMoNi for the main account.
                        await this.Dispatcher.BeginInvoke(new Action<string>((message) =>
                        {
                            CustomHelper.OpenKeyBoardOrderWindow(1, true);
                        }), msg);
                        //打点
                        if (CompanyCollection.IsMoNi(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount()))
                            CbasCenter.SendCbas(312, FKeyInput.Shortcut, FMouseInput.None, new string[] { "模拟交易", "打开键盘下单" });
                        else
                            CbasCenter.SendCbas(312, FKeyInput.Shortcut, FMouseInput.None, new string[] { "实盘交易", "打开键盘下单" });
                        break;
                    case MsgType.MouseOrder:
                        await this.Dispatcher.BeginInvoke(new Action<string>((message) =>
                        {
                            CustomHelper.OpenMouseOrderWindow();
                        }), msg);
                        break;
                    case MsgType.QryForQuote:
                        await this.Dispatcher.InvokeAsync(ShowQryForQuote);
                        break;
                    case MsgType.SendForQuote:
                        // Awaited off the dispatcher; see SendForQuote.
                        await SendForQuote(msg).ConfigureAwait(false);
                        break;
                    case MsgType.PositionToSmallWindow:
                        AppService.ConsoleEvent.InvokePositionToSmallWindow();
                        break;
                    case MsgType.ClosingPrivotecWindow:
                        HandleClosingPrivotecWindow(msg);
                        break;
                    case MsgType.TrendBSMark:
                        RequestTrendBSMark();
                        break;
                    case MsgType.StartAccountAnalyze:
                        // Requested analysis runs in the foreground, so the overlay appears while
                        // it is processing.
                        StartAccountAnalyze(false);
                        break;
                    case MsgType.PlanForOrder: //套利下单
                        AppService.GetService<ITradeEntryService>().ShowArbitrageOrderWindow(null);
                        break;
                    default:
                        return;
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, nameof(TradeMainWidget) + ".Provider_OnReceivePrivotecMsg exception", "");
            }
        }

        /// <summary>
        /// The message goes to CancelConditionLineStatus on the UI thread only when the main
        /// account supports condition orders and a line-set window is open.
        /// </summary>
        private void HandleConditionLineStatus(string msg)
        {
            if (AppService.GetService<IConditionSwitchService>().SupportCondiOrder(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount()))
            {
                ConditionLineSetWindow conditionWin = AppManager.GetInstance().GetOpenedWin<ConditionLineSetWindow>();
                if (conditionWin == null) return;
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    conditionWin.CancelConditionLineStatus(msg);
                });
            }
        }

        /// <summary>
        /// Parses the message as a contract code, stores it as the user's current code and passes
        /// it to an open line-set window. All of this runs synchronously on the UI thread, and only
        /// when the main account supports condition orders.
        /// </summary>
        private void HandelConditionLineCode(string msg)
        {
            if (AppService.GetService<IConditionSwitchService>().SupportCondiOrder(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount()))
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    var code = new Code_F(msg);
                    UserManager.Current.PrivotecCurrentCode = code;
                    ConditionLineSetWindow win = AppManager.GetInstance().GetOpenedWin<ConditionLineSetWindow>();
                    if (win != null)
                        win.ConditionCodeChange(code);
                }));
            }
        }

        /// <summary>
        /// The message becomes a CondiOrderInfo and is matched by ConditionID against the main
        /// account's valid orders. A match toggles the modify window: it opens for that order if
        /// none is open, or closes the open one. With no match nothing happens.
        /// </summary>
        private void HandleConditionWindow(string msg)
        {
            BrokerAccount account = AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount();
            CondiOrderInfo orderBackInfo = ConditionInteractHelper.ToCondiOrderInfo(msg);
            CondiOrderInfo condiOrderInfo = AppService.GetService<ICondiOrderOpService>().GetValidOrder(account).Find(x => x.ConditionID.Equals(orderBackInfo?.ConditionID));
            if (condiOrderInfo != null)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    SetCondOrderWindow setCondOrderWindow = AppManager.GetInstance().GetOpenedWin<SetCondOrderWindow>();
                    if (setCondOrderWindow == null)
                    {
                        setCondOrderWindow = new SetCondOrderWindow(condiOrderInfo, SetCondOrderType.Modify, false);
                        setCondOrderWindow.Show();
                    }
                    else
                    {
                        setCondOrderWindow.Close();
                    }
                }));
            }
        }

        /// <summary>
        /// Keeps the main trend code list in step with requests; stock options are skipped in both
        /// branches. A message containing "remove" uses its second underscore-separated part as the
        /// code, so "remove_X" removes every entry equal to X. Any other message is itself a code:
        /// it is added if missing, and then the query event for its type is raised.
        /// </summary>
        private void HandleConditionRequest(MsgType msgType, string msg)
        {
            if (msg.Contains("remove"))
            {
                Code_F delCode = new Code_F(msg.Split('_')[1]);
                if (delCode.IsStockOption())
                    return;

                // Matches are copied with ToList before removal, so the list is not changed while
                // it is being enumerated.
                var list = UserManager.Current.MainTrendCodeList.Where(dr => dr.Equals(delCode)).ToList();
                if (list.Count > 0)
                {
                    foreach (Code_F code in list)
                    {
                        UserManager.Current.MainTrendCodeList.Remove(code);
                    }
                }
            }
            else
            {
                Code_F code = new Code_F(msg);
                if (code.IsStockOption())
                    return;

                if (UserManager.Current.MainTrendCodeList.Where(dr => dr.Equals(code)).ToList().Count == 0)
                    UserManager.Current.MainTrendCodeList.Add(code);

                // The mapping as coded: PositionReq raises the position query, OpenInfoReq the
                // open-order query, OrderReq the condition-order query and StopReq the stop query.
                if (MsgType.PositionReq == msgType) //持仓请求查询
                {
                    AppService.ConsoleEvent.InvokeQryPositionInfoToParent();
                }
                else if (MsgType.OpenInfoReq == msgType) //挂单请求查询
                {
                    AppService.ConsoleEvent.InvokeQryOpenInfoToParent();
                }
                else if (MsgType.OrderReq == msgType) //委托单请求查询
                {
                    AppService.ConsoleEvent.InvokeQryConditionInfoToParent();
                }
                else if (MsgType.StopReq == msgType) //条件单请求查询
                {
                    AppService.ConsoleEvent.InvokeQryStopInfoToParent();
                }
            }
        }

        /// <summary>
        /// "0" only warns: a running grid strategy produces a dialog and a running smart-trade
        /// strategy a tip, both queued on the dispatcher, and neither stops the close. "1" saves
        /// state on the UI thread: the last symbol, column widths, removal of custom widget nodes
        /// and the window position. Other values do nothing.
        /// </summary>
        private void HandleClosingPrivotecWindow(string msg)
        {
            if (msg == "0")
            {
                // Only the first strategy returned is reported, named by its type description.
                GridStrategyInfo strategyInfo = AppService.GetService<IGridStrategyManageService>().GetStrategyInfos().FirstOrDefault();
                if (strategyInfo != null)
                {
                    //正在运行网格策略，提示先结束
                    Dispatcher.InvokeAsync(new Action(() =>
                    {
                        DialogWindowShow.OnlyLeftButtonShow(string.Concat("请手动结束", strategyInfo.StrategyType.GetDescription(), "后，关闭客户端。"), null, null, string.Concat(strategyInfo.StrategyType.GetDescription(), "运行中"), true);
                    }));
                }

                if (SmartTradeManager.GetInstance().IsHaveRunningSmartTradeStrategy(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount()))
                {
                    //智能交易正在运行，提示先结束
                    Dispatcher.InvokeAsync(new Action(() =>
                    {
                        MessageTipWindowShow.GlobalTipShow("智能交易正在运行,继续关闭后将结束智能交易", "GeometryGroup.Warning", null, 3);
                    }));
                }
            }

            if (msg == "1")
            {
                Dispatcher.InvokeAsync(new Action(() =>
                {
                    AppService.ConfigAccessor.SetProperty((TradeSettings s) => s.Common.LastSymbolBeforeExit, UserManager.Current.MainCode.InstrumentId);
                    QueryConfigsManager.Instance.UpdateColumnWidth("");
                    QueryConfigsManager.Instance.RemoveAllDiyWidgetNodes();

                    var window = Window.GetWindow(this);
                    if (window != null)
                    {
                        UserManager.Current.WindowPoint = new Point(window.Left, window.Top);
                    }
                }));
            }
        }

        private void CloseWindow(string msg)
        {
            // The message must be a WindowType number; Convert.ToInt32 throws on non-numeric text,
            // and the caller's catch logs it.
            WindowType type = (WindowType)Convert.ToInt32(msg);
            if (type == WindowType.OrderShortcutWidget)
            {
                OrderBoxWindow orderBoxPwdWindow = AppManager.GetInstance().GetOpenedWin<OrderBoxWindow>();
                if (orderBoxPwdWindow != null)
                {
                    Dispatcher.InvokeAsync(() =>
                    {
                        orderBoxPwdWindow.Close();
                    });
                }
            }
            else if (type == WindowType.TrdMainWindow)
            {
                // In embedded mode the host is sent false before ManualClose runs on the
                // dispatcher.
                if (AppManager.GetInstance().Embed)
                    AppManager.GetInstance().SendEmbedMessage(false);

                Dispatcher.InvokeAsync(() =>
                {
                    AppManager.GetInstance().ManualClose();
                });

            }
        }

        /// <summary>
        /// Handles show and hide requests by WindowType number. The function windows open if absent;
        /// an open one is closed on TradeMgrReq (a toggle) and brought forward on FTIReq (a show).
        /// </summary>
        private void ShowHideFuncWindow(string msg, MsgType msgType)
        {
            WindowType type = (WindowType)Convert.ToInt32(msg);
            if (type == WindowType.TrdMainWindow)
            {
                if (AppManager.GetInstance().TradeMainWindow == null)
                {
                    return;
                }
                if (msgType == MsgType.TradeMgrReq)
                {
                    // With TradeMgrReq, a hidden or collapsed main window is brought forward if
                    // this widget is not already visible, and a visible main window is hidden.
                    if (AppManager.GetInstance().TradeMainWindow.Visibility == Visibility.Hidden ||
                        AppManager.GetInstance().TradeMainWindow.Visibility == Visibility.Collapsed)
                    {
                        if (!AppManager.GetInstance().TradeMainWidget.IsVisible)
                        {
                            ShowTradeMainWindowToForeground();
                        }
                        // The embedded title-bar setup needs all three conditions: the first
                        // request, embedded mode, and a start type other than Default.
                        if (firstShowMain && AppManager.GetInstance().Embed && UserManager.Current.CurrentStartType != StartType.Default)
                        {
                            TradeTitleBar.SetEmbed();
                        }
                    }
                    else
                    {
                        AppManager.GetInstance().TradeMainWindow.Visibility = Visibility.Hidden;
                    }
                }
                else if (msgType == MsgType.FTIReq)
                {
                    // FTIReq never hides the window. It sets up the embedded title bar on the
                    // first qualifying request, and otherwise brings the window forward only when
                    // not embedded, so an embedded client does nothing here after its first
                    // request.
                    if (firstShowMain && AppManager.GetInstance().Embed && UserManager.Current.CurrentStartType != StartType.Default)
                    {
                        TradeTitleBar.SetEmbed();
                    }
                    else if (!AppManager.GetInstance().Embed)
                    {
                        ShowTradeMainWindowToForeground();
                    }
                }
                // Cleared after any TrdMainWindow request, even one that changed nothing, but not
                // when the main window does not exist yet.
                firstShowMain = false;
            }
            else if (type == WindowType.ChangePwdWindow)
            {
                SettleQryAndMfyPwdWindow window = AppManager.GetInstance().GetOpenedWin<SettleQryAndMfyPwdWindow>();
                if (window == null)
                {
                    window = new SettleQryAndMfyPwdWindow(AppManager.GetInstance().ParentWindow, AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount());
                    window.Show();
                }
                else if (msgType == MsgType.TradeMgrReq)
                {
                    window.Close();
                }
                else
                {
                    window.Activate();
                }
            }
            else if (type == WindowType.TransferWindow)
            {
                TranferAccountWindow window = AppManager.GetInstance().GetOpenedWin<TranferAccountWindow>();
                if (window == null)
                {
                    window = new TranferAccountWindow(AppManager.GetInstance().ParentWindow, AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount());
                    window.Show();
                }
                else if (msgType == MsgType.TradeMgrReq)
                {
                    window.Close();
                }
                else
                {
                    window.Activate();
                }
            }
            else if (type == WindowType.CFMMCWindow)
            {
                CFMMCWindow window = AppManager.GetInstance().GetOpenedWin<CFMMCWindow>();
                if (window == null)
                {
                    window = new CFMMCWindow(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount(), null);
                    window.Show();
                }
                else if (msgType == MsgType.TradeMgrReq)
                {
                    window.Close();
                }
                else
                {
                    window.Activate();
                }
            }
            else if (type == WindowType.TrendBSMark)
            {
                // Opens the analysis window for either message type.
                AccountAnalyzeWindow.ShowAccountAnalyzeWindow(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount(), null, true, false);
            }
        }

        /// <summary>
        /// Only a TradeMainWindow instance is activated; a null window or any other TradeWindow
        /// type leaves things as they are.
        /// </summary>
        private void ShowTradeMainWindowToForeground()
        {
            Privotec.CompositeControl.TradeWindow mainWindow = AppManager.GetInstance().TradeMainWindow;
            if (mainWindow == null)
            {
                return;
            }

            // 优先走新的统一外部激活入口
            if (mainWindow is TradeMainWindow tradeMainWindow)
            {
                tradeMainWindow.ActivateFromExternalRequest();
            }
        }

        /// <summary>
        /// With a main account present, turns on the trend BS mark setting through the config
        /// accessor; if it is already on, nothing is written.
        /// </summary>
        private void RequestTrendBSMark()
        {
            if (AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount() == null) return;

            if (!AppService.ConfigAccessor.Get<ChartShowConfig>().IsTrendBSMarkEnabled)
            {
                AppService.ConfigAccessor.SetProperty((ChartShowConfig s) => s.IsTrendBSMarkEnabled, true);
            }
        }

        /// <summary>
        /// Returns at once while an analysis is processing or when there is no main account. The
        /// rest is queued on the dispatcher: the account-analysis authorisation is awaited, and a
        /// null result ends it. An analysis object is then built for the main account, the
        /// account's candle BS mark switch is forced on, and analysis starts from the authorised
        /// start time.
        /// </summary>
        private void StartAccountAnalyze(bool isBackgroundAnalyze = false)
        {
            if (AccountAnalyzeManager.Instance.IsProcessing) return;
            if (AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount() == null) return;

            Dispatcher.InvokeAsync(async () =>
            {
                AccountAuth account = await AccountAnalyzeAgreementWindow.TryGetAccountAnalyzeAuth(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount(), Application.Current.MainWindow, true);
                if (account == null)
                {
                    return;
                }
                var accountAnalyze = AccountAnalyzeFactory.MakeAccountAnalyze(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount());
                if (accountAnalyze == null)
                    return;

                if (!(AppService.ConfigAccessor.Get<ChartShowConfig>().CandleBSMarkSwitchs.TryGetValue(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount().AccountID, out bool isOpen) && isOpen))
                {
                    // Writes into the switch dictionary of the config object that Get returns.
                    AppService.ConfigAccessor.Get<ChartShowConfig>().CandleBSMarkSwitchs[AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount().AccountID] = true;
                }

                accountAnalyze.DefaultStartTime = account.starttime;
                accountAnalyze.IsBackgroundAnalyze = isBackgroundAnalyze;
                accountAnalyze.StartAnalyzeAsync(false);
                // Progress, error and success events are passed on through ConsoleEvent so other
                // views can follow the analysis.
                accountAnalyze.RequestSettlementProgressing += (value) => { AppService.ConsoleEvent.InvokeAccountAnalyzing(value); };
                accountAnalyze.RequestSettlementError += (value) => { AppService.ConsoleEvent.InvokeAccountAnalyzeError(); };
                accountAnalyze.RequestSettlementSuccess += () => { AppService.ConsoleEvent.InvokeAccountAnalyzeSuccess(); };
            });
        }

        /// <summary>
        /// Detaches from the three application-wide sources subscribed in the constructor. The
        /// Loaded and title-bar handlers belong to this widget's own tree and are not removed.
        /// </summary>
        public void Dispose()
        {
            AppService.GetService<ITradeCallerManagerService>().MainTraderChanged -= TradeCallerManager_MainTraderChanged;
            ApiController.Instance.OnApiControllerReceiveMsg -= Provider_OnReceivePrivotecMsg;
            AccountAnalyzeManager.Instance.IsProcessingChanged -= OnProcessingChanged;
        }
        #endregion
    }
}
