/*
 * Runs the quote terminal as a WPF application launched by a host with key=value arguments.
 * RunInstance parses the arguments and builds the application, whose constructor registers
 * IntelliTradeInterop for host requests. It then sets up logging, exception hooks, theme and hot
 * keys, and starts StartMainInstance and the dispatcher loop. StartMainInstance guards against
 * duplicate processes, authenticates through DoLogin, and runs HandleLoginSuccess to load caches
 * and subscribe to data-center and system events. It reports the outcome to the host as
 * "quotelogfailed" or "quoteloginsuccess", and the process terminates itself once Run returns.
 */
namespace Product.IntelligenceTrade
{
    using Flight.API;
    using Privotec.Cbas;
    using Flight.Base;
    using Privotec.Core;
    using static Privotec.Core.AuthCenter;
    using Privotec.Core.Protocols;
    using GalvoLin.Abstraction;
    using Privotec.Sdk;
    using Privotec.Sdk.IntelligenceTrade;
    using Privotec.Sdk.ModuleModel;
    using Privotec.UI;
    using Privotec.UI.Controls;
    using Privotec.UI.Theming;
    using Privotec.Util;
    using Privotec.Util.Logs;
    using Microsoft.Win32;
    using Product.Base;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Interop;
    using System.Windows.Media;
    using Jalsavan.Sdk;
    using Privotec.BusinessModule;
    using Privotec.Core.Proxy;
    using Privotec.Sdk.Internals;
    using Privotec.Sdk.XmlManager;
    using Product.Data;

    /// <summary>
    /// 智能交易应用程序类
    /// </summary>
    public class IntelligenceApplication : Application
    {
        /// <summary>
        /// 产品名称
        /// </summary>
        public const string ProductName = "示例行情终端";

        /// <summary>
        /// 产品类型名称
        /// </summary>
        public const string ProductTypeName = "Product.IntelligenceTrade.IntelligenceProduct";

        /// <summary>
        /// 产品ID
        /// </summary>
        public const string ProductId = "IntelligenceTradeFutures";

        /// <summary>
        /// Named mutex keyed by the exe version, kept reachable in a static field for the life of
        /// the process.
        /// </summary>
        private static System.Threading.Mutex exeStartMutex;

        /// <summary>
        /// 启动信息
        /// </summary>
        private StartupInfo _startInfo;

        /// <summary>
        /// 智能交易Interop
        /// </summary>
        private readonly IntelliTradeInterop _interop;

        /// <summary>
        /// private
        /// </summary>
        private IntelligenceApplication(StartupInfo info)
        {
            _startInfo = info;
            // Run installs the dispatcher's context only later; IntelliTradeIPC keeps the one
            // current at its first use (here), so the host's requests run on the dispatcher.
            SynchronizationContext.SetSynchronizationContext(new System.Windows.Threading.DispatcherSynchronizationContext(Dispatcher));
            _interop = new IntelliTradeInterop();
            _interop.Register();
        }

        /// <summary>
        /// 运行
        /// </summary>
        public static void RunInstance(string[] startArgs)
        {
            // Logs go under the temp directory, in a Privotec\IntelligenceTradeFutures folder
            // named after the exe version, so each version logs separately.
            LogManager.CurrentLoggerModel.LogFilePath = Path.GetTempPath() + @"Privotec\IntelligenceTradeFutures\" + ApplicationHelper.GetExeVersion();

            // Masks the password argument before logging, so "password=abc" is written as
            // "password=***"; other arguments are logged unchanged.
            var args = string.Join(",", startArgs.Select(a => a != null && a.StartsWith("password=") ? "password=***" : a));
            LogHelper.Quote.LogInfo("start args:" + args);

            var startInfo = ProcessStartInfo(startArgs);
            // Unless both account and password are non-empty, the method returns before any
            // application is created, so nothing is shown and no login happens.
            if (startInfo == null || string.IsNullOrEmpty(startInfo.Account) || string.IsNullOrEmpty(startInfo.Password))
            {
                return;
            }

            var app = new IntelligenceApplication(startInfo);
            // Application.Current is set by the constructor on the previous line, so these
            // settings must follow it. Explicit shutdown keeps the process alive when windows
            // close, until Shutdown is called.
            Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            Current.DispatcherUnhandledException += ExceptionHelper.FinalHandler;
            AppDomain.CurrentDomain.UnhandledException += ExceptionHelper.FinalHandlerFromUnUIThread;
            TaskScheduler.UnobservedTaskException += ExceptionHelper.TaskExceptionHandler;


            // If users\softLink.txt exists under the base directory, WPF switches to software
            // rendering for the whole process.
            if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + @"users\softLink.txt"))
            {
                RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
                LogHelper.Quote.LogInfo("使用软连接模式");
            }

            ApiController.Instance.ProductType = Flight.API.ProductType.IntelligenceTrade;
            var langId = LanguageManager.Current.GetValue(LanguageConfigKeys.LanguageId);
            var baseFontSize = LanguageManager.Current.GetValue(LanguageConfigKeys.BaseFontSize);
            var baseFontWeight = LanguageManager.Current.GetValue(LanguageConfigKeys.FontWeight);
            ModuleHost.Start();
            ResourcesManager.Current.Init();
            var skin = IntelliTradeHelper.GetThemeId(startInfo.Skin);
            // Init must run before Apply. The theme comes from the skin argument, while language,
            // font size and weight come from LanguageManager.
            ResourcesManager.Current.Apply(app.Resources, skin, langId, baseFontSize, baseFontWeight);

            HotKeyWindow.PrivotecWindowPreviewKeyDownEvent += HotKeyRegister.PrivotecWindowPreviewKeyDownEvent;
            HotKeyWindow.PrivotecWindowKeyDownEvent += HotKeyRegister.PrivotecWindowKeyDownEvent;
            PrivotecWindow.PrintLogEvent += PrivotecWindow_PrintLogEvent;

            //增加HevoPopup热键处理
            PrivotecPopUp.PrivotecPopUpPreviewKeyDownEvent += HotKeyRegister.PrivotecPopUpPreviewKeyDownEvent;
            PrivotecPopUp.PrivotecPopUpKeyDownEvent += HotKeyRegister.PrivotecPopupKeyDownEvent;

            // This call is not awaited. StartMainInstance runs up to its first pending await, and
            // its continuations are posted to the dispatcher through the context set in the
            // constructor, so they run once Run starts the message loop.
            app.StartMainInstance();
            app.Run();
            
            // With explicit shutdown, Run returns only after Shutdown; the process is then ended
            // with exit code 0 instead of returning normally.
            WinApi.TerminateProcess(WinApi.GetCurrentProcess(), 0);
        }

        /// <summary>
        /// args: account password skin
        /// </summary>
        private static StartupInfo ProcessStartInfo(string[] args)
        {
            // Returns null for null or empty arguments. Otherwise each argument is split at its
            // first '=', and arguments without '=' or with an unknown name are ignored; a later
            // duplicate name overwrites an earlier one.
            if (args == null || args.Length < 1) return null;
            var startupInfo = new StartupInfo();
            foreach (var arg in args)
            {
                var i = arg.IndexOf('=');
                if (i >= 0 && i < arg.Length)
                {
                    var paraName = arg.Substring(0, i);
                    // Takes everything after the first '='. For "skin=dark", i is 4 and the length
                    // is 9-1-4=4, giving "dark"; "account=a=b" gives "a=b", and "password=" gives
                    // an empty value.
                    var value = arg.Substring(i + 1, arg.Length - 1 - i);
                    switch (paraName)
                    {
                        case "account":
                            startupInfo.Account = value;
                            break;
                        case "password":
                            startupInfo.Password = value;
                            break;
                        case "skin":
                            startupInfo.Skin = value;
                            break;
                        default:
                            break;
                    }
                }
            }
            return startupInfo;
        }

        private async Task StartMainInstance()
        {
            bool createdNew;
            // createdNew is false when another process has already created a mutex with the same
            // exe version name.
            exeStartMutex = new Mutex(true, ApplicationHelper.GetExeVersion(), out createdNew);
            if (!createdNew)
            {
                // When the duplicate handler asks to close, shutdown is requested and login is skipped.
                if (CommonHelpers.HandleDuplicateExe())
                {
                    Shutdown();
                    return;
                }
            }

            LogHelper.Quote.LogInfo("@" + SystemInfos.GetSystemName() + ";" + SystemInfos.CreateDotnetVersionKeyValue() + "@Version=" + ApplicationHelper.GetExeVersion());

            //登录
            var result = await this.DoLogin();
            // On failure the host is told and the method stops, so none of the post-login setup
            // runs; the process stays up because shutdown is explicit.
            if (result.IsError)
            {
                IntelliTradeIPC.Instance.OnRtnLoginQuoteAccount(_startInfo.Account, "quotelogfailed", result.ErrorMsg);
                LogHelper.Quote.LogError("login failed: " + result.ErrorMsg);
                return;
            }

            //登录后操作
            await this.HandleLoginSuccess();

            IntelliTradeIPC.Instance.OnRtnLoginQuoteAccount(_startInfo.Account, "quoteloginsuccess", "");
            CbasControl.SendActionAnywhere(25046, PageNames.GlobalPage, CbasKeyInput.NoneKey, CbasMouseInput.NoneMouse, CbasBurying.Block, null, "登录完成", "性能");
            HotKeyManager.SendActionStatus();

            NewProtocol.DataCenter.StartSessionMonitor();
            PrivotecCbas.Current.PushCacheData();
        }

        /// <summary>
        /// 登录
        /// </summary>
        private async Task<ResultInfo<string>> DoLogin()
        {
            // Exchange sets LoginingLocker to 1 and returns its old value. A non-zero result means
            // a login is already under way, so this call returns -1 without resetting the lock;
            // every later return path calls ResetLocker.
            if (Interlocked.Exchange(ref LoginStatus.LoginingLocker, 1) != 0)
            {
                return new ResultInfo<string>(-1, "already logined", null);
            }

            NetworkManager.Current.CreateProxyProvider();

            // Reads the enable attribute of Debug/InternalLan in the data center config; only the
            // exact text "true" turns it on.
            NewProtocol.IsInternalLan = NewProtocol.DataCenter.ConfigXml.Element("Debug").Element("InternalLan").Attribute("enable").Value == "true";

            NewProtocol.Password = _startInfo.Password;
            NewProtocol.UserName = _startInfo.Account;

            CbasControl.SendActionAnywhere(25079, PageNames.GlobalPage, CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, CbasBurying.Block, null, "登录点击", "性能");
            // A null token is reported as "auth failed"; otherwise each of the three token parts
            // is checked below.
            NewProtocol.CurrentToken = await AuthAsync.Invoke(NewProtocol.UserName, NewProtocol.Password);
            if (NewProtocol.CurrentToken == null)
            {
                LoginStatus.ResetLocker();
                return new ResultInfo<string>(-1, "auth failed", null);
            }

            // The reported error comes from the first bad part, checked in the order public key,
            // info, passport; -100 with the default message remains if no branch matches.
            if (NewProtocol.CurrentToken.AuthPublicKey.IsBad
                || NewProtocol.CurrentToken.Info.IsBad
                || NewProtocol.CurrentToken.AuthPassport.IsBad)
            {
                int errorCode = -100;
                string errorMessage = "未知错误";
                if (NewProtocol.CurrentToken == null)
                {
                    errorCode = -1;
                    errorMessage = "Cannot connect to auth center";
                }
                else if (NewProtocol.CurrentToken.AuthPublicKey.IsBad)
                {
                    errorCode = NewProtocol.CurrentToken.AuthPublicKey.ErrorCode;
                    errorMessage = NewProtocol.CurrentToken.AuthPublicKey.ErrorMessage;
                }
                else if (NewProtocol.CurrentToken.Info.IsBad)
                {
                    errorCode = NewProtocol.CurrentToken.Info.ErrorCode;
                    errorMessage = NewProtocol.CurrentToken.Info.ErrorMessage;
                }
                else if (NewProtocol.CurrentToken.AuthPassport.IsBad)
                {
                    errorCode = NewProtocol.CurrentToken.AuthPassport.ErrorCode;
                    errorMessage = NewProtocol.CurrentToken.AuthPassport.ErrorMessage;
                }

                LoginStatus.ResetLocker();
                return new ResultInfo<string>(errorCode, errorMessage, null);
            }

            // This runs only after all three parts have passed. The token is handed to the data
            // center, and if the data center fails to start the method returns -3.
            InnerUser.Init(NewProtocol.CurrentToken.Info.UserID, NewProtocol.CurrentToken.Info.InputUserName, NewProtocol.CurrentToken.Info.Account);
            NewProtocol.CurrentToken.ProductValue = "intelligence_trade_futures_app_";
            NewProtocol.DataCenter.UserToken = NewProtocol.CurrentToken;
            if (!await NewProtocol.DataCenter.TryStartAsync())
            {
                LoginStatus.ResetLocker();
                return new ResultInfo<string>(-3, "server connect failed", null);
            }

            LoginStatus.ResetLocker();
            return new ResultInfo<string>(0, "ok", null);
        }

        /// <summary>
        /// 登录成功
        /// </summary>
        private async Task HandleLoginSuccess()
        {
            LogHelper.Quote.LogInfo(string.Format("isfuturelevel2:(zhongjin：{0},dashang：{1},zhengshang：{2})", NewProtocol.CurrentToken.AuthPassport.IsIndexFutureLevel2, NewProtocol.CurrentToken.AuthPassport.IsDLFutureLevel2, NewProtocol.CurrentToken.AuthPassport.IsZZFutureLevel2));

            NewProtocol.BlockStock = new BlockStock();
            GridHeaderSchemeManager.Instance.isStartClound = true;

            if (UsersDirectoryManager.instance == null) { }

            personal_center.instance.init_personal_configuration();
            GridHeaderSchemeManager.Instance.RunTimer();

            HotKeyManager.LoadHotKeyXml();
            await OperationManager.Getinstance().InitOperationUrl();
            // A RiseAndFallMode of 0 sets show_rise_type to "pre_settle"; any other value gives
            // "pre_close".
            candle_cap.show_rise_type = ChartConfigManager.ChartShowConfig.RiseAndFallMode == 0 ? "pre_settle" : "pre_close";
            NewProtocol.SelfStock = new FuturesWatchList();
            // The watch list query is awaited before stock names are requested.
            await NewProtocol.SelfStock.Query();
            InitStockName();

            // Runs on the thread pool and is not awaited. The market ini loads first, then the
            // block tree, while login completion continues without them.
            Task.Run(async () =>
            {
                await MarketIniManager.StartInitMarketIni(true);
                await BlockTreeXmlManager.StartInitBlockTree();
            });

            QuoteTradeMessageCenter.Instance.Init();

            // Queued on the dispatcher, so OnApplicationExit is attached only when the dispatcher
            // processes this item.
            Current.Dispatcher.InvokeAsync(() =>
            {
                Current.Exit += OnApplicationExit;
            });
            // Each of these returns at once after posting its work with Task.Run; nothing here
            // waits for that work.
            InitMainContract();
            InitContract();
            StartLoadOldData();
            // Each time the data center comes online, RequestData clears the time-zone market and
            // trade caches.
            NewProtocol.DataCenter.Onlined += RequestData;
            NewProtocol.DataCenter.NotifyReconnetTip += DataCenter_NotifyReconnetTip;

            DataCenter.Current.KickUsers += HandleKickUsers;

            SystemEvents.PowerModeChanged += this.OnHandlePowerModeChanged;
            SystemEvents.SessionSwitch += this.OnHandleSessionSwitch;
        }

        private void InitStockName()
        {
            Task.Run(() =>
            {
                // Names for these five markets are requested in one call, on a pool thread.
                var markets = new List<Market>() { Market.Parse("UIFI"), Market.Parse("UCFI"), Market.Parse("USOI"), Market.Parse("UZOI"), Market.Parse("UGFI") };
                StockNameRequestManager.Instance.InitStockName(markets);
            });
        }

        private void InitMainContract()
        {
            Task.Run(() =>
            {
                MainContractClass.Getinstance().GetCacheMainContractSecutiry();
            });
        }

        private void InitContract()
        {
            Task.Run(() =>
            {
                TasContractClass.Getinstance().GetCacheTasContractSecutiry();
                ArbitrageContractManager.Instance.InitArbitrageCodeDic();
            });
        }

        private void StartLoadOldData()
        {
            Task.Run(() =>
            {
                // Only reads StockLinkClass.instance, so the work done is whatever that access
                // triggers, on a pool thread.
                var instance = StockLinkClass.instance;
            });
        }

        /// <summary>
        /// 应用退出事件
        /// </summary>
        private void OnApplicationExit(object sender, ExitEventArgs e)
        {
            ChartConfigManager.SaveChartConfigFile();
            CbsHelpers.PushStatusData();
            PrivotecCbas.Current.PushCacheData();
            PrivotecCbas.Current.PushAll();
            // Blocks until the watch list sync completes, because the process is terminated right
            // after Run returns.
            NewProtocol.SelfStock.SyncNow().Wait();
        }

        /// <summary>
        /// 请求数据
        /// </summary>
        private void RequestData()
        {
            TimeZoneMarketInfoService.instance.Clear();
            SuperTradeCache.instance.Clear();
        }

        /// <summary>
        /// In both cases reconnect processing is queued on the dispatcher, except when going
        /// offline while IsM_hqViceOnlined is true.
        /// </summary>
        private void DataCenter_NotifyReconnetTip(bool isOnline)
        {
            if (isOnline)
            {
                DataCenterOnlined();
            }
            else
            {
                DataCenterOfflined();
            }
        }

        private void DataCenterOnlined()
        {
            Current.Dispatcher.InvokeAsync((Action)delegate
            {
                ReConnect.QuoteProcess();
            });
        }

        private void DataCenterOfflined()
        {
            // When DataCenter.Current.IsM_hqViceOnlined is true, going offline triggers no
            // reconnect processing.
            if (DataCenter.Current.IsM_hqViceOnlined) return;

            Current.Dispatcher.InvokeAsync((Action)delegate
            {
                ReConnect.QuoteProcess();
            });
        }

        private void HandleKickUsers(DataResponse data_response)
        {
            // Only DataResponseV2 messages are inspected. The match is case-insensitive through
            // ToUpper, so "action=kick" also triggers it.
            if (data_response is DataResponseV2)
            {
                string strMgs = (data_response as DataResponseV2).AsString();
                LogHelper.Quote.LogInfo("Kick Message:" + strMgs);
                if (strMgs.ToUpper().Contains("ACTION=KICK"))
                {
                    // Invoke waits until the modal 540 by 210 dialog, owned by Current.MainWindow,
                    // is closed. Auto-reconnect is stopped before the dialog shows.
                    Current.Dispatcher.Invoke((Action)delegate
                    {
                        LogHelper.Quote.LogInfo("T人下线通知");
                        DataCenter.Current.IsStopAutoConnected = true;
                        Level2KickNotifyBox box = new Level2KickNotifyBox();
                        box.MakeNotifyWindow(box, 540, 210, WindowStartupLocation.CenterOwner, Current.MainWindow, "下线提醒").ShowDialog();
                    });
                }
            }
        }

        private void OnHandlePowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            // Any power mode change clears the caches; only Resume also closes all online
            // sessions.
            this.RequestData();

            if (e.Mode == PowerModes.Resume)
            {
                this.CloseAllSessions();
            }
        }

        private void OnHandleSessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            // Unlock closes the sessions and clears IsSessionLock, and lock sets it; every other
            // reason is only logged.
            if (e.Reason == SessionSwitchReason.SessionUnlock)
            {
                LogHelper.Quote.LogInfo("OnHandleSessionSwitch:系统解锁");
                this.CloseAllSessions();
                DataCenter.Current.IsSessionLock = false;
            }
            else if (e.Reason == SessionSwitchReason.SessionLock) DataCenter.Current.IsSessionLock = true;

            LogHelper.Quote.LogInfo("OnHandleSessionSwitch:" + e.Reason.ToString());
        }

        private void CloseAllSessions()
        {
            NewProtocol.DataCenter.CloseAllOnlineSession();
        }

        /// <summary>
        /// Forwards PrivotecWindow log messages to the quote log.
        /// </summary>
        private static void PrivotecWindow_PrintLogEvent(string msg)
        {
            LogHelper.Quote.LogInfo(msg);
        }
    }
}
