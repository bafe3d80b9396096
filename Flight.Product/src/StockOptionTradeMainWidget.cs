/*
 * Builds the stock option trade content, a 30-pixel title bar over a stretching trade widget, and
 * reacts to start-up, main trader changes and messages from the API controller. On the first
 * Loaded event it queues ShowFormBeforeMain, which awaits the settlement check, then the notice
 * check, then the company notice, and finally opens the dialog picked by the start type. A main
 * trader change reruns the settlement and notice steps, but only for the current main account.
 * Incoming messages are routed by type to hotkey forwarding, trend code list updates, closing all
 * windows, or toggling function windows. Dispose detaches both global subscriptions made in the
 * constructor.
 */
using Flight.API;
using Flight.Base;
using Flight.BusinessModule;
using Flight.Product.AccountAnalyze;
using Flight.Product.Controls;
using Flight.Sdk;
using Privotec.Core;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.Util;
using Jalsavan.Sdk;
using IStockOptionTradeCallerManagerService = Privotec.Interface.IStockOptionTradeCallerManagerService;
using ITradeCallerService = Privotec.Interface.ITradeCallerService;
using NewProtocol = Jalsavan.Sdk.NewProtocol;
using Widget = Flight.Product.Controls.Widget;
using Flight.Quote;

using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;
using System.Windows.Media.Animation;
using System.Windows;
using System.Linq;
using System.Threading.Tasks;
using Window = System.Windows.Window;


namespace Flight.Product
{
    /// <summary>
    /// Registers itself with AppManager on construction, which is how ShowHideFuncWindow and other
    /// code reach it; a title bar double-click is passed out through SetWindowState.
    /// </summary>
    internal class StockOptionTradeMainWidget : Widget, IDisposable, IHotKeyboardGlobal
    {
        #region 界面主元素

        private Grid widgetContent = new Grid() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch };

        internal StockOptionTitleBarWidget TradeTitleBar = new StockOptionTitleBarWidget() { Height = 30, HorizontalAlignment = HorizontalAlignment.Stretch };
        internal StockOptionTradeWidget TradeWidget = new StockOptionTradeWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch };

        /// <summary>
        /// StockOptionTradeMainWindow attaches its TradeMainWindowHotKey handler here, so hotkeys
        /// seen by the widget reach the window's hotkey switch.
        /// </summary>
        public Action<HotkeyEnum, object, KeyEventArgs> PreviewKeyDownAction { get; set; }
        public Action<HotkeyEnum, object, KeyEventArgs> KeyDownAction { get; set; }
        #endregion

        /// <summary>
        /// Raised with WindowState.Normal on a title bar double-click; the hosting window sets its
        /// own WindowState from it.
        /// </summary>
        public event Action<WindowState> SetWindowState;
        private bool _isOpenPriceBoxWithPriceType = false;

        public StockOptionTradeMainWidget()
        {
            // Only in the Trade product does the widget take the application's resources and font
            // size 12; other product types keep the defaults.
            if (ApiController.Instance.ProductType == ProductType.Trade)
            {
                this.Resources = System.Windows.Application.Current.Resources;
                this.FontSize = 12; 
            }
            AppManager.GetInstance().StockOptionTradeMainWidget = this;
            this.SetResourceReference(BackgroundProperty, BrushKeys.F1);
            Grid mainPanel = new Grid();
            mainPanel.Children.Add(GetMainContentPanel());
            this.Content = mainPanel;
            this.Loaded += TradeMainWidget_Loaded;
            this.TradeTitleBar.MouseLeftButtonDown += TradeTitleBar_MouseLeftButtonDown;
            // These two handlers are attached to global objects, the API controller and the trader
            // manager service; Dispose removes them.
            ApiController.Instance.OnApiControllerReceiveMsg += Provider_OnReceivePrivotecMsg;
            AppService.GetService<IStockOptionTradeCallerManagerService>().StockOptionMainTraderChanged += StockOptionTradeCallerManager_MainTraderChanged;
        }

        /// <summary>
        /// Changes for any account other than the current main one are ignored. For the main
        /// account the settlement check runs before the notice check, and because the settlement
        /// dialog is modal, notices open only after it closes.
        /// </summary>
        private async void StockOptionTradeCallerManager_MainTraderChanged(BrokerAccount brokerAccount)
        {
            if (brokerAccount != AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount())
            {
                return;
            }
            await ShowSettlement(brokerAccount);
            await ShowNotify(brokerAccount);
        }

        private void TradeTitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A double-click with the left button still pressed asks the host to restore the
            // Normal state; single clicks do nothing here.
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                if (e.ClickCount == 2)
                {
                    SetWindowState?.Invoke(WindowState.Normal);
                }
            }
        }

        private bool _isFirstLoad = true;
        private void TradeMainWidget_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the widget is re-added to the visual tree, so this flag
            // makes the start-up sequence run only once.
            if (!_isFirstLoad)
            {
                return;
            }
            _isFirstLoad = false;
            if (StockOptionUserManager.Current.CurrentStartType == StartType.OpenPriceBoxWithPriceType)
            {
                _isOpenPriceBoxWithPriceType = true;
            }
            // Queued on the dispatcher, so it runs after this Loaded handler has returned instead
            // of inside it.
            Dispatcher.InvokeAsync(ShowFormBeforeMain);
        }

        private Grid GetMainContentPanel()
        {
            Grid mainPanel = new Grid() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch };
            // The title bar goes into the fixed 30-pixel first row and widgetContent into the star
            // row, which fills the remaining height.
            GridExtension.AddRows(mainPanel, new GridLength(30, GridUnitType.Pixel),
                 new GridLength(1, GridUnitType.Star));
            GridExtension.AddChild(mainPanel, this.TradeTitleBar, 0, 0);
            GridExtension.AddChild(mainPanel, this.widgetContent, 0, 1);
            this.widgetContent.Children.Add(this.TradeWidget);
            return mainPanel;
        }

        private bool firstShowMain = true;

        /// <summary>
        /// Being async void, nothing awaits it, so every awaited step is wrapped in the try and
        /// failures are only logged. Steps run in order: settlement, notices, company notice, then
        /// the start-type dialog. An exception in any step skips all later ones.
        /// </summary>
        public async void ShowFormBeforeMain()
        {
            try
            {
                await ShowSettlement(AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount());
                await ShowNotify(AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount());
                var info = CompanyCollection.Companies.Find(x => x.CompanyID == AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount().CompanyID);
                await QuerySupport.HandleCompanyNotice(AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount(), NewProtocol.CurrentToken.Info.Account);

                // Only these three start types open a window; any other start type ends after the
                // notice steps.
                switch (StockOptionUserManager.Current.CurrentStartType)
                {
                    case StartType.ChangePassword:
                        {
                            SettleQryAndMfyPwdWindow qryAndMfyPwdWindow = new SettleQryAndMfyPwdWindow(
                                AppManager.GetInstance().ParentWindow,
                                AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount());
                            qryAndMfyPwdWindow.Show();
                            break;
                        }
                    case StartType.TransferAccount:
                        {
                            TranferAccountWindow tranferAccountWindow =
                                new TranferAccountWindow(AppManager.GetInstance().ParentWindow,
                                    AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount());
                            tranferAccountWindow.Show();
                            break;
                        }
                    case StartType.MfyCFMMCPassword:
                        {
                            CFMMCWindow cfmmcWindow =
                                new CFMMCWindow(AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount(), null);
                            cfmmcWindow.Show();
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "TradeMainWidget.ShowFormBeforeMain", ex.ToString());
            }
        }

        /// <summary>
        /// Keeps a per-account login record and a per-broker notice history in the Notice XML under
        /// FutureData in the application base directory. NoticeWindow is skipped when the account
        /// already logged in on this trade day, or when the broker already has a notice dated this
        /// trade day.
        /// </summary>
        private async Task ShowNotify(BrokerAccount brokerAccount)
        {
            string path = ApplicationHelper.BaseDirectory;
            path = System.IO.Path.Combine(path, "FutureData");
            try
            {
                NoticeInfo noticeInfo = XmlFileHelper.XmlDeserialize<NoticeInfo>(path, "Notice");
                if (noticeInfo == null)
                {
                    noticeInfo = new NoticeInfo();
                }
                // The trade day from TradeHelper, formatted as yyyyMMdd, is the key compared with
                // the stored login and notice dates.
                DateTime tradeDay = await TradeHelper.GetCurrentTradeDay("210000");
                string tradeDayStr = tradeDay.ToString("yyyyMMdd");
                if (!string.IsNullOrEmpty(noticeInfo.LastClearDate))
                {
                    DateTime lastClearDate = DateTime.ParseExact(noticeInfo.LastClearDate, "yyyyMMdd", null);
                    // Only month numbers count, not days: a clear in November and now May of the
                    // next year gives 1*12 + 5 - 11 = 6, so the whole history is reset and
                    // LastClearDate becomes today's trade day.
                    int monthSpan = (DateTime.Now.Year - lastClearDate.Year) * 12 + DateTime.Now.Month -
                                    lastClearDate.Month;
                    if (monthSpan >= 6)
                    {
                        noticeInfo = new NoticeInfo();
                        noticeInfo.LastClearDate = tradeDayStr;
                    }
                }
                if (noticeInfo.LastLoginList == null)
                {
                    noticeInfo.LastLoginList = new List<LastLoginInfo>();
                }
                // An account seen for the first time is added with today's trade day. A known
                // account whose stored date already equals today returns at once, without showing
                // or saving anything.
                LastLoginInfo lastLoginInfo =
                    noticeInfo.LastLoginList.Find(item => item.LastLoginAccount.Equals(brokerAccount));
                if (lastLoginInfo == null)
                {
                    lastLoginInfo = new LastLoginInfo(tradeDayStr, brokerAccount.AccountID);
                    noticeInfo.LastLoginList.Add(lastLoginInfo);
                }
                else
                {
                    if (lastLoginInfo.LastLoginDate.Equals(tradeDayStr))
                    {
                        return;
                    }

                    lastLoginInfo.LastLoginDate = tradeDayStr;
                }

                // Notices are grouped by counter name, so all accounts on the same counter share
                // one BrokerNotice entry.
                Counter counter = CompanyCollection.GetCounter(brokerAccount);
                BrokerNotice brokerNotice =
                    noticeInfo.BrokerNoticeList.Find(item => item.BrokerName.Equals(counter.CounterName));
                if (brokerNotice == null)
                {
                    brokerNotice = new BrokerNotice();
                    brokerNotice.BrokerName = counter.CounterName;
                    noticeInfo.BrokerNoticeList.Add(brokerNotice);
                }

                // The server is asked for notices only when this broker has none dated today;
                // otherwise the method returns here without writing the file.
                if (brokerNotice.NoticeList.Find(x => x.NoticeDate.Equals(tradeDayStr)) == null)
                {
                    var resultInfo = await AppService.GetService<ITradeCallerService>().GetNoticeInfo(brokerAccount);
                    if (!resultInfo.IsError && resultInfo.Data != null && resultInfo.Data.Count > 0)
                    {
                        foreach (var info in resultInfo.Data)
                        {
                            if (string.IsNullOrWhiteSpace(info))
                            {
                                continue;
                            }

                            var content = info;
                            // For ChaPanDai counters each '^' becomes a line break before the text
                            // is compared and stored.
                            if (counter.CounterType == CounterType.ChaPanDai)
                            {
                                content = content.Replace("^", "\r\n");
                            }
                            // Duplicates are found with all CR and LF characters removed, so the
                            // same text with different line breaks is stored once and keeps its
                            // first date.
                            if (brokerNotice.NoticeList.Find(x => x.Content.Replace("\r", "").Replace("\n", "").Equals(content.Replace("\r", "").Replace("\n", ""))) == null)
                            {
                                Notice notice = new Notice();
                                notice.NoticeDate = tradeDayStr;
                                notice.Content = content;
                                brokerNotice.NoticeList.Add(notice);
                            }
                        }
                    }

                    // The window opens whenever the broker has any stored notice, including ones
                    // from earlier days, even if the server returned nothing new.
                    if (brokerNotice.NoticeList.Count > 0)
                    {
                        NoticeWindow noticeWindow = new NoticeWindow(AppManager.GetInstance().ParentWindow, noticeInfo, brokerAccount);
                        noticeWindow.Show();
                    }
                }
                else
                {
                    return;
                }

                // The file is written only on this path, after the window is shown; every earlier
                // return leaves the stored XML as it was.
                var resultStr = XmlFileHelper.XmlSerialize(noticeInfo);
                XmlFileHelper.WriteXml(path, "Notice", resultStr);
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "TradeMainWidget.ShowNotify", ex.ToString());
            }
        }
        /// <summary>
        /// Settlement is fetched and shown only when the confirm query succeeds with ErrorNo 0 and
        /// negative Data. An empty or failed settlement text ends the method quietly.
        /// </summary>
        private async Task ShowSettlement(BrokerAccount brokerAccount)
        {
            try
            {
                ResultInfo<int> resultInfo =
               await AppService.GetService<ITradeCallerService>().GetSettlementInfoConfirm(brokerAccount);
                if (resultInfo.ErrorNo == 0 && resultInfo.Data < 0)
                {
                    // The previous trade day, obtained with the argument "170000", is formatted as
                    // yyyyMMdd and parsed into an eight-digit int for the request.
                    DateTime lastTradeDay = await TradeHelper.GetLastTradeDay("170000");

                    GetSettlementInfoArg arg = new GetSettlementInfoArg()
                    {
                        TradingDay = Int32.Parse(lastTradeDay.ToString("yyyyMMdd")),
                        BrokerAccount = brokerAccount
                    };

                    ResultInfo<string> settlementInfo = await AppService.GetService<ITradeCallerService>().GetSettlementInfo(arg);
                    if (settlementInfo.IsError || string.IsNullOrWhiteSpace(settlementInfo.Data))
                    {
                        return;
                    }
                    SettlementConfirmWindow settlementWindow = new SettlementConfirmWindow(settlementInfo.Data, AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount());
                    // 如果是转账情况下需要这些信息
                    using (var luaParse = new Flight.Sdk.Business.AccountAnalyze.AccountAnalyzeLuaParse())
                    {
                        // The settlement text is parsed for the same account and day before the
                        // dialog opens, and the using block disposes the parser once parsing
                        // completes.
                        await luaParse.ParseSettlement(brokerAccount, settlementInfo.Data, lastTradeDay, true);
                    }
                    // Declining confirmation calls RestartProgram. ShowDialog blocks until the
                    // dialog closes, so callers awaiting this method continue only after that.
                    settlementWindow.UnConfirmSettlement += RestartProgram;
                    settlementWindow.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex,
                    "TradeMainWidget.ShowSettlement", ex.ToString());
            }
        }

        /// <summary>
        /// In the Trade product it closes all stock option windows and opens a new login window
        /// with StartType.Again. Otherwise it minimizes the main trade window, starts a new process
        /// of the same executable with the saved arguments, and then closes all windows.
        /// </summary>
        private void RestartProgram()
        {
            if (ApiController.Instance.ProductType == ProductType.Trade)
            {
                AppManager.GetInstance().StockOptionCloseAll();
                StockOptionLoginWindow stockLoginWindow = new StockOptionLoginWindow(null, null, StartType.Again);
                stockLoginWindow.Show();
            }
            else
            {
                AppManager.GetInstance().TradeMainWindow.WindowState = System.Windows.WindowState.Minimized;
                var fileName = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
                string startArgs = null;
                if (StockOptionUserManager.Current.ProgramArgs != null && StockOptionUserManager.Current.ProgramArgs.Length > 0)
                {
                    foreach (var arg in StockOptionUserManager.Current.ProgramArgs)
                    {
                        // The loop puts a space before each argument, so arguments a and b build "
                        // a b" and the first character is cut off below to give "a b". With no
                        // arguments startArgs stays null.
                        startArgs += (" " + arg);
                    }

                    startArgs = startArgs?.Substring(1, startArgs.Length - 1);
                }

                System.Diagnostics.Process.Start(fileName, startArgs);
                AppManager.GetInstance().StockOptionCloseAll();
            }
        }


        /// <summary>
        /// Handles the API controller's event. Hotkey and window-toggle work is posted through the
        /// Dispatcher, closing is posted inside CloseWindow, and condition messages are handled on
        /// the calling thread. Other message types are ignored, and exceptions are logged.
        /// </summary>
        public async void Provider_OnReceivePrivotecMsg(MsgType msgType, string msg)
        {
            try
            {
                switch (msgType)
                {
                    case MsgType.NotifyHotKey:
                        {
                            await this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                // 说明这条消息是自己发的,主要是热键功能
                                if (Enum.TryParse(msg, out HotkeyEnum hotkeyEnum))
                                {
                                    OnTradeShortCutFromQuote(hotkeyEnum);
                                }
                            }));
                            break;
                        }
                    case MsgType.TrendCondition:
                    case MsgType.OptionFeatureCondition:
                        {
                            HandleConditionRequest(msgType, msg);
                            break;
                        }
                    case MsgType.CloseMask4TradeFromKingTraderWin:
                        CloseWindow(msg);
                        break;
                    case MsgType.ShowHideWindow:
                    case MsgType.ShowCloseWindow:
                        {
                            await this.Dispatcher.BeginInvoke(new Action<string, MsgType>(this.ShowHideFuncWindow), msg, msgType);
                            break;
                        }

                }
            }
            catch (Exception ex)
            {
                Privotec.Util.APMLogger.AddQuoteExceptionAndLocal(ex, "StockOptionTradeMainWindow.Provider_OnReceivePrivotecMsg exception", "");
            }
        }


        /// <summary>
        /// 点击了Trade展示的快捷键，此快捷键可能在报价生效,需要通知报价的悬浮窗口
        /// </summary>
        /// <param name="hotkeyEnum"></param>
        private void OnTradeShortCutFromQuote(HotkeyEnum hotkeyEnum)
        {
            // Only TransferHistory is forwarded, and only while this widget is visible in the
            // Trade product.
            if (hotkeyEnum == HotkeyEnum.TransferHistory && IsVisible && ApiController.Instance.ProductType == ProductType.Trade)
            {

                AppService.GetService<IConsoleEventService>().InvokeTradeShortCut(hotkeyEnum);
            }
        }

        /// <summary>
        ///     处理全局代码请求
        /// </summary>
        /// <param name="msgType"></param>
        /// <param name="msg"></param>
        private void HandleConditionRequest(MsgType msgType, string msg)
        {
            // A message containing "remove" is split on underscores and its second part is taken
            // as the code, so "remove_X" removes every entry equal to X. In both branches, codes
            // that are not stock options are ignored.
            if (msg.Contains("remove"))
            {
                Code_F code = new Code_F(msg.Split('_')[1]);
                if (!code.IsStockOption())
                {
                    return;
                }
                // The matches are copied with ToList first, so MainTrendCodeList can be changed
                // inside the loop.
                var recores = StockOptionUserManager.Current.MainTrendCodeList.Where(dr => dr.Equals(code)).ToList();
                if (recores.Count > 0)
                {
                    foreach (var item in recores)
                    {
                        StockOptionUserManager.Current.MainTrendCodeList.Remove(item);
                    }
                }
            }
            else
            {
                Code_F code = new Code_F(msg);
                if (!code.IsStockOption())
                {
                    return;
                }
                // The code is added only if it is absent, but the parent query below is sent even
                // when the code was already in the list.
                if (StockOptionUserManager.Current.MainTrendCodeList.Where(dr => dr.Equals(code)).ToList().Count == 0)
                {
                    StockOptionUserManager.Current.MainTrendCodeList.Add(code);
                }

                if (msgType == MsgType.TrendCondition)
                {
                    AppService.GetService<IConsoleEventService>().InvokeQryPositionInfoToParent();
                }
                else if (msgType == MsgType.OptionFeatureCondition)
                {
                    AppService.GetService<IConsoleEventService>().InvokeQryOpenInfoToParent();
                }
            }
        }
        /// <summary>
        /// msg carries the integer value of a WindowType. For the profit-and-loss window,
        /// ShowHideWindow toggles the main window: hidden or collapsed becomes visible unless the
        /// widget is already visible, and visible becomes hidden. ShowCloseWindow simply shows it.
        /// The dialog types toggle: an open one is closed, otherwise a new one is shown.
        /// </summary>
        private void ShowHideFuncWindow(string msg, MsgType msgType)
        {
            WindowType windowType = (WindowType)Convert.ToInt32(msg);

            if (windowType == WindowType.ProfitAndLossWindow)
            {
                if (AppManager.GetInstance().StockOptionTradeMainWindow == null)
                {
                    return;
                }
                if (msgType == MsgType.ShowHideWindow)
                {
                    if (AppManager.GetInstance().StockOptionTradeMainWindow.Visibility == Visibility.Hidden ||
                        AppManager.GetInstance().StockOptionTradeMainWindow.Visibility == Visibility.Collapsed)
                    {
                        if (!AppManager.GetInstance().StockOptionTradeMainWidget.IsVisible)
                        {
                            AppManager.GetInstance().StockOptionTradeMainWindow.Visibility = Visibility.Visible;
                        }
                    }
                    else
                    {
                        AppManager.GetInstance().StockOptionTradeMainWindow.Visibility = Visibility.Hidden;
                    }
                }
                else if (msgType == MsgType.ShowCloseWindow)
                {
                    AppManager.GetInstance().StockOptionTradeMainWindow.Visibility = Visibility.Visible;
                }
                firstShowMain = false;
                return;
            }
            else if (windowType == WindowType.ModifyPasswordWindow)
            {
                var qryAndMfyPwdWindow = AppManager.GetInstance().GetOpenedWin<SettleQryAndMfyPwdWindow>();
                if (qryAndMfyPwdWindow == null)
                {
                    qryAndMfyPwdWindow = new SettleQryAndMfyPwdWindow(
                                                        AppManager.GetInstance().ParentWindow,
                                                        AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount());
                    qryAndMfyPwdWindow.Show();
                }
                else
                {
                    qryAndMfyPwdWindow.Close();
                }
            }
            else if (windowType == WindowType.TransferAccountWindow)
            {
                var tranferAccountWindow = AppManager.GetInstance().GetOpenedWin<TranferAccountWindow>();
                if (tranferAccountWindow == null)
                {
                    tranferAccountWindow = new TranferAccountWindow(
                                                        AppManager.GetInstance().ParentWindow,
                                                        AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount());
                    tranferAccountWindow.Show();
                }
                else
                {
                    tranferAccountWindow.Close();
                }
            }
            else if (windowType == WindowType.ModifyCFMMC)
            {
                var cfmmcWindow = AppManager.GetInstance().GetOpenedWin<CFMMCWindow>();
                if (cfmmcWindow == null)
                {
                    cfmmcWindow = new CFMMCWindow(AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount(), null);
                    cfmmcWindow.Show();
                }
                else
                {
                    cfmmcWindow.Close();
                }
            }
            else if (windowType == WindowType.AccountAnalyzeWindowForOption)
            {
                // The account analysis window is opened through its static helper each time, with
                // no close toggle.
                AccountAnalyzeWindow.ShowAccountAnalyzeWindow(AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount(), null, true, false);
            }

        }

        private void CloseWindow(string msg)
        {
            // The close-all is posted to the dispatcher and not awaited, so this returns before
            // the windows close.
            this.Dispatcher.InvokeAsync(() =>
            {
                AppManager.GetInstance().StockOptionCloseAll();
            });
        }


        /// <summary>
        /// Only the two global subscriptions are removed; the Loaded and title bar handlers are
        /// attached to this widget's own objects.
        /// </summary>
        public void Dispose()
        {
            AppService.GetService<IStockOptionTradeCallerManagerService>().StockOptionMainTraderChanged -= StockOptionTradeCallerManager_MainTraderChanged;
            ApiController.Instance.OnApiControllerReceiveMsg -= Provider_OnReceivePrivotecMsg;
        }
    }
}
