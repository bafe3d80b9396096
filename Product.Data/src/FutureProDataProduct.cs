/*
 * Starts the desktop client. It enforces a single running copy through a mutex and blocks on a
 * modal login dialog. The dialog's LoginSuccess event runs HandleLoginSuccess, which runs
 * background initialization, closes the dialog, wires system and connectivity handlers, and opens
 * the primary and secondary layout windows. Closing the dialog with DialogResult true lets
 * StartMainInstance go on to app.Run. DelayInitTask then schedules lower-priority work after fixed
 * delays. _loginWindow is shared between dialog creation and the login handler, and OldState is
 * shared between the boss-key hide and restore handlers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Flight.Base;
using Flight.Sdk;
using Privotec;
using Privotec.Api.Quotes;
using Privotec.BusinessModule;
using Privotec.Cbas;
using Privotec.CompositeControl;
using Privotec.Core;
using Privotec.Core.Operations;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Sdk;
using Privotec.Sdk.FuturePro;
using Privotec.Sdk.GmsHdp;
using Privotec.Sdk.Internals;
using Privotec.Sdk.MultiScreen;
using Privotec.Sdk.XmlManager;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.UI.StandardWindows;
using Privotec.Util;
using Product.Base;
using Jalsavan.Sdk;
using static Jalsavan.Sdk.NewProtocol;
using Product.FuturePro;
using Product.FuturePro.TipWindow;
using Microsoft.Win32;

namespace Product.Data {
    public class FutureProDataProduct {

        /// <summary>
        /// Milliseconds DelayInitTask waits before starting the GMS client; the wait for
        /// _dealyOtherTime begins only after GMS startup and InitNotify, so the two delays add up
        /// rather than overlap.
        /// </summary>
        private int _dealyGmsPushTime = 3000; // 启动延时3秒初始化GMS 服务
        private int _dealyOtherTime = 5000; // 启动延时5秒初始化剩余的任务

        #region StartMainInstance


        /// <summary>
        /// Created once by CreateLoginWindow, closed by HandleLoginSuccess once login succeeds, and
        /// cleared by StartMainInstance after ShowDialog returns.
        /// </summary>
        Privotec.UI.Controls.PrivotecWindow _loginWindow;
        /// <summary>
        /// Window state captured by BossComeHandle and written back by BossLeaveHandle; before any
        /// boss-key press it holds the enum default, Normal.
        /// </summary>
        System.Windows.WindowState OldState;
        /// <summary>
        /// Only read by BossComeHandle: while non-null, the confirmation path returns without
        /// asking or hiding anything.
        /// </summary>
        Privotec.UI.Controls.PrivotecWindow AtL_Z_Window;

        /// <summary>
        /// Returns false when a duplicate instance is handled or login does not succeed; otherwise
        /// returns true only after app.Run's message loop has ended.
        /// </summary>
        public bool StartMainInstance(Application app, System.Threading.Tasks.Task taskAd, string[] args) {
            //only one exe can run!
            app.ShutdownMode = ShutdownMode.OnMainWindowClose;
            bool createNew;
            // The mutex is named after the exe version and requested with initial ownership, so
            // createNew is false when another process already holds the same name; keeping it in
            // ProcessHelper.exeStartMutex holds ownership for this process.
            ProcessHelper.exeStartMutex = new Mutex(true, ApplicationHelper.GetExeVersion(), out createNew);
            // A second copy shuts down only when HandleDuplicateExe returns true; if it returns
            // false, startup continues alongside the other process.
            if (!createNew && CommonHelpers.HandleDuplicateExe()) {
                app.Shutdown();
                return false;
            }
            LauncherManager.Init(args);

            APMImport.InitMonitor();
            LogHelper.Quote.LogInfo("@" + SystemInfos.GetSystemName() + ";@Version=" + ApplicationHelper.GetExeVersion());
            // Blocks the calling thread until the passed task finishes, so that work completes
            // before the login dialog appears; a null or already completed task skips the wait.
            if (taskAd != null && !taskAd.IsCompleted) {
                taskAd.Wait();
            }

            // ShowDialog blocks here until HandleLoginSuccess sets DialogResult or the dialog is
            // closed some other way.
            CreateLoginWindow();
            _loginWindow.ShowDialog();
            // Only an explicit false stops startup; in that case app.Run is never called and no
            // message loop starts.
            if (_loginWindow.DialogResult == false) {
                return false;
            }
            _loginWindow = null;
            // Blocks until the application shuts down, running the message loop with
            // LayoutWindowManager.PrimaryWindow as the main window.
            app.Run(LayoutWindowManager.PrimaryWindow);
            return true;
        }


        /// <summary>
        /// The window itself is built only on the first call, but each call puts a new
        /// LoginBoxWidget in it with its own LoginSuccess subscription; HandleLoginSuccess
        /// unsubscribes only from whichever widget is the current content.
        /// </summary>
        private void CreateLoginWindow() {
            if (_loginWindow == null) {
                _loginWindow = new PrivotecWindow(false, false) {
                    SizeToContent = System.Windows.SizeToContent.WidthAndHeight,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen
                };
                _loginWindow.Topmost = true;
                _loginWindow.HideCaptionBar();
                _loginWindow.EnableDragging();
                _loginWindow.ResizeMode = ResizeMode.NoResize;
                _loginWindow.Title = "登录期货通";
            }

            var loginBox = new LoginBoxWidget();
            loginBox.LoginSuccess += HandleLoginSuccess;
            _loginWindow.Content = loginBox;
        }

        /// <summary>
        /// Runs inside the background base-setting task, after the code file download. It copies
        /// the stored int into the static RiseType.ShowRiseType through an enum cast, then
        /// subscribes so later config edits reach RiseAndFallModeConfigChanged.
        /// </summary>
        private void InitSystemSetting() {
            Privotec.Api.Quotes.RiseType.ShowRiseType = (RiseType.RiseFallModeType)AppService.ConfigAccessor.GetProperty<ChartShowConfig, int>(s => s.RiseAndFallMode);
            AppService.ConfigAccessor.Subscribe<ChartShowConfig, int>(s => s.RiseAndFallMode, RiseAndFallModeConfigChanged);
        }
        /// <summary>
        /// Re-reads the property rather than taking a value from the notification, updates the
        /// static, then sends one tracking action labelled by the chosen price basis; a value
        /// matching none of the three cases updates the static but sends nothing.
        /// </summary>
        private void RiseAndFallModeConfigChanged() {
            Privotec.Api.Quotes.RiseType.ShowRiseType = (RiseType.RiseFallModeType)AppService.ConfigAccessor.GetProperty<ChartShowConfig, int>(s => s.RiseAndFallMode);
            switch (Privotec.Api.Quotes.RiseType.ShowRiseType) {
                case RiseType.RiseFallModeType.Settlement:
                    CbasControl.SendActionAnywhere(25023, PageNames.QuotationPage, CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, CbasBurying.Normal, null, "以结算价计算", "选择");
                    break;
                case RiseType.RiseFallModeType.Closing:
                    CbasControl.SendActionAnywhere(25023, PageNames.QuotationPage, CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, CbasBurying.Normal, null, "以收盘价计算", "选择");
                    break;
                case RiseType.RiseFallModeType.Opening:
                    CbasControl.SendActionAnywhere(25023, PageNames.QuotationPage, CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, CbasBurying.Normal, null, "以开盘价计算", "选择");
                    break;
            }
        }

        /// <summary>
        /// Attached after OnSmallWindowWhenPrimaryWindowLoaded, so WPF runs it second. It records
        /// the load-complete action, sets up the tray icon on the window and makes each click on
        /// the caption logo send a tracking action.
        /// </summary>
        private void OnPrimaryWindowLoaded(object sender, RoutedEventArgs e) {
            var window = sender as PrivotecWindow;
            CbasControl.SendActionAnywhere(25045, PageNames.GlobalPage, CbasKeyInput.NoneKey, CbasMouseInput.NoneMouse, CbasBurying.Performance, null, "加载完成", "性能");

            window.init_notifyicon();
            window.CaptionBar.logo_image_box.MouseLeftButtonDown += (s, args) => {
                CbasControl.SendActionAnywhere(25037, PageNames.GlobalPage, CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, CbasBurying.Normal, null, "GeometryGroup.Login.Logo");
            };
        }

        private void OnPrimaryWindowContentRendered(object sender, EventArgs e) {
            // Marks the ShowClient login step once the primary window's content has first
            // rendered, tagged with the identifiers held by CurrentToken.
            APMQuoteLogin.MarkLoginStep(QuoteLoginStep.ShowClient, CurrentToken.Info.UserID, CurrentToken.Info.InputUserName, CurrentToken.Info.Account);
        }

        /// <summary>
        /// Hides the main window in one of two ways. When the saved atl_z_hide setting is "true",
        /// it hides at once. Otherwise it asks first, and the dialog's checkbox (isSaveConfig) can
        /// store "true" so later presses skip the question. Hiding means minimizing, dropping the
        /// taskbar entry and hiding the tray icon.
        /// </summary>
        private void BossComeHandle(object sender, BossKeyComeArgs e) {
            // Captured before either branch, including the early return, so BossLeaveHandle always
            // restores the state from the latest press.
            OldState = LayoutWindowManager.PrimaryWindow.WindowState;

            if (personal_center.instance.GetValue("basic_set/boss/atl_z_hide") == "true") {
                LayoutWindowManager.PrimaryWindow.WindowState = WindowState.Minimized;
                LayoutWindowManager.PrimaryWindow.SetShowInTaskbar(false);
                if (SystemButtonGroup.notifyicon != null) {
                    SystemButtonGroup.notifyicon.Visible = false;
                }
            }
            else {
                if (AtL_Z_Window != null) {
                    return;
                }
                // isSaveConfig is written to config only when the user also confirms; cancelling
                // leaves the setting unchanged whatever the checkbox said.
                var val = DialogWindowShow.NoTipShow("确认要隐藏【同花顺期货通】？重复操作将恢复显示。", out bool isSaveConfig, "隐藏客户端", "隐藏", "取消");
                if (val == StandardDialogResult.OK) {
                    LayoutWindowManager.PrimaryWindow.WindowState = WindowState.Minimized;

                    LayoutWindowManager.PrimaryWindow.SetShowInTaskbar(false);
                    if (SystemButtonGroup.notifyicon != null) {
                        SystemButtonGroup.notifyicon.Visible = false;
                    }
                    if (isSaveConfig) {
                        personal_center.instance.SetValue("basic_set/boss/atl_z_hide", "true");
                    }
                }
            }
        }
        /// <summary>
        /// Reverses BossComeHandle: restores the saved state, taskbar entry and tray icon, then
        /// activates the window. If the hide was cancelled, OldState already equals the current
        /// state, so only the activation has any effect.
        /// </summary>
        private void BossLeaveHandle(object sender, BossKeyLeaveArgs e) {
            LayoutWindowManager.PrimaryWindow.WindowState = OldState;

            LayoutWindowManager.PrimaryWindow.SetShowInTaskbar(true);
            if (SystemButtonGroup.notifyicon != null) {
                SystemButtonGroup.notifyicon.Visible = true;
            }
            LayoutWindowManager.PrimaryWindow.Activate();
        }
        /// <summary>
        /// Fire-and-forget; nothing awaits the task, so a failure does not stop startup.
        /// </summary>
        private void InitMainContract() {
            Task.Run(() => {
                MainContractClass.Getinstance().GetCacheMainContractSecutiry();
            });
        }

        /// <summary>
        /// Fire-and-forget like InitMainContract; the arbitrage code dictionary may still be
        /// filling while the UI is already in use.
        /// </summary>
        private void InitArbitrageContract() {
            Task.Run(() => {
                ArbitrageContractManager.Instance.InitArbitrageCodeDic();
            });
        }

        /// <summary>
        /// Only forces StockLinkClass's instance to be created on a pool thread; the result is
        /// discarded.
        /// </summary>
        private void StartLoadOldData() {
            Task.Run(() => {
                StockLinkClass.GetInstance();
            });
        }
        /// <summary>
        /// Runs when login succeeds. Code data and indicators start loading before the quote
        /// connection is known. If that connection reports false, it returns early and the login
        /// dialog stays open. Otherwise it waits for all initialization, then closes the dialog and
        /// builds the windows. An exception from any awaited task ends the method before the dialog
        /// is closed.
        /// </summary>
        private async Task HandleLoginSuccess(CancellationToken token, Task<Task<bool>> isquoteConnectOk, object extend = null) {
            // Not awaited, so the level-2 source check runs alongside the rest of the login path.
            Level2OnlinePaymentService.EnsureLevel2SourceAsync();
            LogHelper.Quote.LogInfo($"isfuturelevel2:(zhongjin：{Jalsavan.Sdk.NewProtocol.CurrentToken.AuthPassport.IsIndexFutureLevel2}," +
                $"dashang：{Jalsavan.Sdk.NewProtocol.CurrentToken.AuthPassport.IsDLFutureLevel2}," +
                $"zhengshang：{Jalsavan.Sdk.NewProtocol.CurrentToken.AuthPassport.IsZZFutureLevel2}," +
                $"guangzhou:{Jalsavan.Sdk.NewProtocol.CurrentToken.AuthPassport.IsGZFutureLevel2})");

            // Fire-and-forget host lookup keyed by user id; errors are only logged and never block
            // login.
            Task.Run(() => {
                try {
                    DnsManager.Instance.RequsetSDKHost(Jalsavan.Sdk.NewProtocol.CurrentToken.Info.UserID);

                } catch (Exception ex) {
                    LogHelper.Quote.LogError(ex.ToString());
                }
            });
            #region 基础数据初始化
            // The steps inside are in sequence: the code file download comes first, and the
            // operation URLs must be initialized before GetOperationConfigSync reads a config from
            // them.
            var taskBaseSetting = Task.Run(async () => {
                await AppService.GetService<ICodeDBManagerService>().DownloadCodeFile();
                InitSystemSetting();
                QuoteTradeMessageCenter.Instance.Init();
                await OperationManager.Getinstance().InitOperationUrl();
                var config = OperationManager.Getinstance().GetOperationConfigSync(FutureOperationType.LimitWidthCalExceedAvailableSpace);
                // The switch is turned on unless the operation config exists with IsAvailable
                // exactly 1; a missing config or any other value (0, 2) turns it on. This happens
                // before the main window is shown, because that waits for this task at WhenAll.
                if (config == null || config.IsAvailable != 1) {
                    AppContext.SetSwitch("Switch.System.Windows.Controls.Grid.StarDefinitionsCanExceedAvailableSpace", true);
                }
                await AppService.GetService<ISelfStockFun>().Query();
                AppService.GetService<IPositionStock>().SetAsynctoSelf(personal_center.instance.GetValue("quotation_set/future/position_security_auto_favorite") == "true");
                await GridHeaderSchemeManager.Instance.InitConfigAsync();
                await MainContractClass.Getinstance().InitMainContractDetail();
                await VarietyManager.InitVariety();
            });

            #endregion
            #region 技术指标初始化
            // Local indicators load before cloud indicators, and the cloud parameter cache loads
            // last; the first line only forces the parameter manager singleton to exist before
            // those calls.
            var taskInitIndicator = Task.Run(async () => {
                var indicatorParaMgr = IndicatorParameterManager.Instance;
                await IndicatorConfig.Instance.InitLocalIndicatorsAsync();
                await IndicatorConfig.Instance.InitCloudIndicatorsAsync();
                await IndicatorParameterManager.Instance.InitCloudParamCacheAsync();
            });
            #endregion
            // The argument is a task that yields another task: the outer one delivers the
            // connection attempt, the inner one its bool result. When the outer is unfinished,
            // both are awaited; when it is finished, .Result takes the inner task without
            // blocking. Both paths give the same answer.
            if (!isquoteConnectOk.IsCompleted) {
                if (await await isquoteConnectOk == false) {
                    return;
                }
            }
            else {
                if (await isquoteConnectOk.Result == false) {
                    return;
                }
            }
            // Unlike the other two initialization tasks, this one starts only after the quote
            // connection has confirmed success.
            var taskPreviousSetting = InitPreviousSetting();

            // If any of the three tasks throws, the exception surfaces here and nothing below
            // runs, including closing the login dialog.
            await Task.WhenAll(taskBaseSetting, taskInitIndicator, taskPreviousSetting);
            WarnInitHandler.Initialize();

            #region 账户完成，展示主窗口

            // Setting DialogResult on the modal dialog ends ShowDialog with true, which lets
            // StartMainInstance go on to app.Run. Unsubscribing first stops this widget from
            // running the handler again.
            if (_loginWindow.IsVisible) {
                if (_loginWindow.Content is LoginBoxWidget loginBox) {
                    loginBox.LoginSuccess -= HandleLoginSuccess;
                }
                _loginWindow.DialogResult = true;
                _loginWindow.Close();
            }
            #endregion
            #region 老板键初始化

            // Attached on each pass through this method, so a second successful login on the same
            // instance would register every handler below twice.
            BossKey.Current.BossCome += BossComeHandle;
            BossKey.Current.BossLeave += BossLeaveHandle;
            Application.Current.Exit += OnApplicationExit;
            #endregion
            InitMainContract();
            InitArbitrageContract();
            StartLoadOldData();
            DelayInitTask();

            // The Onlined and Offlined events are republished on the distributed event bus;
            // ClearDateTimeInfo listens there rather than on DataCenter directly.
            Jalsavan.Sdk.NewProtocol.DataCenter.Onlined += DataCenter_Onlined;
            DistributedEventBus.Instance.Subscribe<OnlinedArg>(ClearDateTimeInfo);
            Jalsavan.Sdk.NewProtocol.DataCenter.Offlined += DataCenter_Offlined;
            Jalsavan.Sdk.NewProtocol.DataCenter.ShowReconnetWindow += DataCenter_NotifyReconnetTip;
            Privotec.Core.DataCenter.Current.KickUsers += Helpers.HandleKickUsers;

            // 监听系统睡眠后唤醒
            SystemEvents.PowerModeChanged += OnHandlePowerModeChanged;
            // 监听系统解锁Session
            SystemEvents.SessionSwitch += SystemEvents_SessionSwitch;
            LauncherManager.UpdateUserInfo(CurrentToken.UserId);
            // The charts are made in the layout windows below: the draw-line tool gets its host first, once.
            Product.FuturePro.Chart.DrawLineToolHost.HandOn(UserName, ResourcesManager.Current.ThemeName == ResourcesManager.DefaultThemeName);
            //初始化大小通知窗口和主窗口
            var multiScreenProject = MultiScreenWindowMaker.GetDefaultMultiScreenProject();

            // Falls back to the default window model when no project or no window list exists.
            // List.Find returns null when no entry is marked primary, so primaryWindow can come
            // back null and then nothing is shown here.
            var windowModel = MultiScreenWindowMaker.MakeDefaultWindowModel(true);
            if (multiScreenProject != null && multiScreenProject.WindowsData != null) {
                windowModel = multiScreenProject.WindowsData.Find(r => r.IsPrimary);
            }
            var primaryWindow = MultiScreenWindowMaker.GetWindowByData(windowModel);
            if (primaryWindow != null) {
                // The small-window handler is attached first, so it runs before
                // OnPrimaryWindowLoaded when Loaded fires.
                primaryWindow.Loaded += OnSmallWindowWhenPrimaryWindowLoaded;
                primaryWindow.Loaded += OnPrimaryWindowLoaded;
                primaryWindow.ContentRendered += OnPrimaryWindowContentRendered;
                primaryWindow.Show();
                // At the first start the current project is made with the primary window's entry,
                // so the next start opens the same window (its id names its settings folder).
                if (multiScreenProject?.WindowsData == null) {
                    MultiScreenProjectHelper.SaveCurrentToProject();
                }
            }
            //初始化从窗口
            if (multiScreenProject != null && multiScreenProject.WindowsData != null) {
                // Each non-primary entry is launched as a separate app with IsMainBu false and its
                // own window id; the primary entry is skipped because it was shown above.
                foreach (var window in multiScreenProject.WindowsData) {
                    if (!window.IsPrimary) {
                        var arg = new LaunchAppArg() {
                            IsMainBu = false,
                            WindowId = window.ID
                        };
                        AppService.GetService<IProcessManageService>().LaunchBuApp(arg);
                    }
                }
            }
            // The multi-window action and log line are sent only when the project holds more than
            // one window.
            if (multiScreenProject != null && multiScreenProject.WindowsData != null && multiScreenProject.WindowsData.Count > 1) {
                CbasControl.SendActionAnywhere(25032, PageNames.GlobalPage, CbasKeyInput.NoneKey, CbasMouseInput.NoneMouse, CbasBurying.Performance, null, "多窗口");
                LogHelper.Quote.LogInfo("MultiScreen, Window count：" + multiScreenProject.WindowsData.Count.ToString());
            }
            // Background priority queues the update-window check behind the dispatcher's pending
            // higher-priority work, such as rendering the windows just shown.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => {
                MultiScreenWindowMaker.ShowCurrentUpdateWindow(Application.Current.MainWindow);
            }));
            nint intPtr = new System.Windows.Interop.WindowInteropHelper(LayoutWindowManager.PrimaryWindow).Handle;
            // The boss-key hotkey is registered against the primary window's handle only when the
            // enable setting reads "true"; otherwise BossComeHandle is not reached through this
            // hotkey.
            if (personal_center.instance.GetValue("basic_set/boss/atl_z_enable") == "true") {
                Privotec.Sdk.RegisterHotKey.Current.RegisterBossKey(intPtr);
            }
        }

        private void DataCenter_Offlined() {
            DistributedEventBus.Instance.Publish<OfflinedArg>(new OfflinedArg());
        }

        private void DataCenter_Onlined() {
            DistributedEventBus.Instance.Publish<OnlinedArg>(new OnlinedArg());
        }

        /// <summary>
        /// Touches CMERealtimeSecurity.Instance on the caller's thread before anything else, then
        /// runs market ini setup and hotkey loading in parallel and finishes when both have
        /// completed.
        /// </summary>
        private async Task InitPreviousSetting() {
            var cmersecurity = CMERealtimeSecurity.Instance;

            var taskMarketIni = Task.Run(async () => {
                await MarketIniManager.StartInitMarketIni(true);
            });
            var taskHotKey = Task.Run(async () => {
                var usersDirectory = UsersDirectoryManager.instance;
                // Personal configuration is initialized before LoadHotKeyXml in the same task, so
                // hotkey loading comes after it.
                personal_center.instance.init_personal_configuration();
                HotKeyManager.LoadHotKeyXml();
                LogHelper.Quote.LogInfo("End LoadHotKeyXml");
            });


            await Task.WhenAll(taskMarketIni, taskHotKey);
        }

        /// <summary>
        /// Fire-and-forget. It waits _dealyGmsPushTime, then starts GMS; a GMS failure is logged
        /// and does not stop the rest. After InitNotify it waits _dealyOtherTime, then runs the
        /// remaining steps in order. An exception after the GMS block ends the task silently, and
        /// the later steps are skipped.
        /// </summary>
        public void DelayInitTask() {
            Task.Run(async () => {
                await Task.Delay(_dealyGmsPushTime); //启动延时3秒初始化
                LogHelper.Quote.LogInfo("DelayInitTask GMS push");
                try {
                    GMSClientManager.GetInstance().StartGMSClient();
                    GMSClientManager.GetInstance().StartGMSConnection();
                    AppService.ConsoleEvent.GmsPushMessageEvent += NotificationClient.Current.ConsoleEvents_GmsPushMessageEvent;
                } catch (Exception e) {
                    LogHelper.Quote.LogInfo("GMS StartGMS-SDK error :" + e.Message);
                }
                InitNotify();
                await Task.Delay(_dealyOtherTime);//启动延时5秒初始化
                LogHelper.Quote.LogInfo("DelayInitTask Start Other Task");
                // Runs on the UI thread at SystemIdle, after all busier work; awaiting the
                // dispatcher operation waits for the delegate to run, but the Task the delegate
                // returns is not itself awaited.
                await Application.Current.Dispatcher.InvokeAsync(InitTipAndGuide, DispatcherPriority.SystemIdle);

                CollectSystemInfo();

                HandleCbasAfterLogin();
                await UploadAdsMonitor();
                await MultiScreenWindowMaker.InitExitImageAsync();
                APMImport.StartHungMonitor();
                HxDaemonManager.UpdatePassportInfoToHxDaemon();
            });
        }

        /// <summary>
        /// Sends login-complete, K-line type and rise-basis actions, pushes cached tracking data,
        /// then one linkage action for each enabled chart-linkage flag; all five flags share id
        /// 24959 and differ only by label, so zero to five are sent.
        /// </summary>
        private void HandleCbasAfterLogin() {
            CbasControl.SendActionAnywhere(25046, PageNames.GlobalPage, CbasKeyInput.NoneKey, CbasMouseInput.NoneMouse, CbasBurying.Performance, null, "登录完成", "性能");
            var kLineType = GetKLineType();
            CbasControl.SendActionAnywhere(25042, PageNames.GlobalPage, CbasKeyInput.NoneKey, CbasMouseInput.NoneMouse, CbasBurying.Performance, null, "K线类型", kLineType);

            var riseType = GetRiseType();
            CbasControl.SendActionAnywhere(25043, PageNames.GlobalPage, CbasKeyInput.NoneKey, CbasMouseInput.NoneMouse, CbasBurying.Performance, null, "以" + riseType + "计算");

            //send hotkey status
            HotKeyManager.SendActionStatus();
            PrivotecCbas.Current.PushCacheData();

            var chartShowConfig = AppService.ConfigAccessor.Get<ChartShowConfig>();
            if (chartShowConfig.ChartLinkage.IsCrossLineLink) {
                CbasControl.SendActionAnywhere(24959, PageNames.GlobalPage, CbasKeyInput.NoneKey, CbasMouseInput.NoneMouse, CbasBurying.Normal, null, "图表联动", "十字线");
            }
            if (chartShowConfig.ChartLinkage.IsSecurityLink) {
                CbasControl.SendActionAnywhere(24959, PageNames.GlobalPage, CbasKeyInput.NoneKey, CbasMouseInput.NoneMouse, CbasBurying.Normal, null, "图表联动", "代码");
            }
            if (chartShowConfig.ChartLinkage.IsPeriodLink) {
                CbasControl.SendActionAnywhere(24959, PageNames.GlobalPage, CbasKeyInput.NoneKey, CbasMouseInput.NoneMouse, CbasBurying.Normal, null, "图表联动", "周期");
            }
            if (chartShowConfig.ChartLinkage.IsTimeLink) {
                CbasControl.SendActionAnywhere(24959, PageNames.GlobalPage, CbasKeyInput.NoneKey, CbasMouseInput.NoneMouse, CbasBurying.Normal, null, "图表联动", "时间");
            }
            if (chartShowConfig.ChartLinkage.IsTimeRangeLink) {
                CbasControl.SendActionAnywhere(24959, PageNames.GlobalPage, CbasKeyInput.NoneKey, CbasMouseInput.NoneMouse, CbasBurying.Normal, null, "图表联动", "时间轴");
            }
        }

        /// <summary>
        /// Maps the stored chart type name to its display label by exact, case-sensitive match; for
        /// example "TowerLine" gives the tower line label, while null or any unlisted name gives
        /// the ordinary K-line label.
        /// </summary>
        private string GetKLineType() {
            var chartShowConfig = AppService.ConfigAccessor.Get<ChartShowConfig>();
            string kLineType;
            var kLineTypeName = chartShowConfig.KLineTypeName;
            if (kLineTypeName == "AverageKLine") {
                kLineType = "平均K线图";
            }
            else if (kLineTypeName == "SolidKLine") {
                kLineType = "实心K线图";
            }
            else if (kLineTypeName == "AmericanLine") {
                kLineType = "美国线图";
            }
            else if (kLineTypeName == "BaseLineMap") {
                kLineType = "基准线图";
            }
            else if (kLineTypeName == "LinearMap") {
                kLineType = "线线图";
            }
            else if (kLineTypeName == "TowerLine") {
                kLineType = "宝塔线图";
            }
            else {
                kLineType = "普通K线类型";
            }
            return kLineType;
        }
        /// <summary>
        /// Starts from the settlement label, and only Closing or Opening replace it; Settlement, or
        /// any value outside the enum cases, keeps the default.
        /// </summary>
        private string GetRiseType() {
            var riseType = "结算价";
            switch (RiseType.ShowRiseType) {
                case RiseType.RiseFallModeType.Closing:
                    riseType = "收盘价";
                    break;
                case RiseType.RiseFallModeType.Opening:
                    riseType = "开盘价";
                    break;
            }
            return riseType;
        }

        /// <summary>
        /// Reports the ad-monitor record at most once per install directory. An existing
        /// users\AdsMonitor.json means it was already sent. The record file is written only after
        /// the POST returns, so if posting throws, no file is written and the next start tries
        /// again. All errors are logged, not rethrown.
        /// </summary>
        private async Task UploadAdsMonitor() {
            try {
                //文件局记录上传数据处理
                var directoryPath = AppDomain.CurrentDomain.BaseDirectory + "users";
                var uploadRecordFile = directoryPath + "\\AdsMonitor.json";
                if (!Directory.Exists(directoryPath)) {
                    Directory.CreateDirectory(directoryPath);
                }
                if (File.Exists(uploadRecordFile)) {
                    return;
                }
                //上传广告数据统计接口
                var dic = new Dictionary<string, string>
                {
                    { "type","3"},
                    { "app_id","YOUR_APP_ID"},
                    { "user_id", Jalsavan.Sdk.NewProtocol.CurrentToken.UserId},
                    { "oaid",""},
                    { "channel",Privotec.Core.Operations.Qsid.Current},
                    { "ip",FlightHelpers.GetLocalIP()},
                    { "os","windows"},
                    { "ts", DateTimeService.ServerTime.ToString("yyyy-MM-dd HH:mm:ss.fff")},
                    { "vs", ApplicationHelper.GetExeVersion()},
                    { "rday","1"},
                    { "mac", HardWareHelper.GetOnlineMacAddress().Replace("-",":")},
                };
                var upLoadPath = HttpManager.GetReplaceUrl(UrlType.QuoteAdsMonitor);
                var postContent = JsonHelper.SerializeObjectByModel(dic);
                LogHelper.Quote.LogDebug("post data : " + postContent + " ,Url : " + upLoadPath);
                await HttpHelper.HttpPostStringAsync(upLoadPath, postContent, "application/json");
                //写入记录文件
                JsonHelper.SaveJsonFileAllType("", uploadRecordFile);
            } catch (Exception ex) {
                //上传错误
                APMLogger.AddQuoteExceptionAndLocal(ex, "FutureProDataProduct.UploadAdsMonitor");
            }
        }

        /// <summary>
        /// Sends the general system info, then a business log entry. softStatus is 1 when either
        /// softLinkNew.txt or softLink.txt exists under the users folder, else 0; winVersion stays
        /// empty when no version info is returned.
        /// </summary>
        private void CollectSystemInfo() {
            SystemInfos.SendSystemInfos();
            var systemEnv = JalsavanSdkHelper.GetWindowsVersionInfo();
            string winVersion = string.Empty;
            if (systemEnv != null) {
                winVersion = systemEnv.ToString(); //windows版型
            }
            var systemInfo = SystemInfos.GetSystemInfoModel();
            var softStatus = 0;
            var softLinkPath = AppDomain.CurrentDomain.BaseDirectory + "users\\softLink.txt";
            if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "users\\softLinkNew.txt") || File.Exists(softLinkPath)) {
                softStatus = 1;
            }
            APMBussinessLog.CollectSystemInfo(winVersion, softStatus, systemInfo.SystemName, systemInfo.CpuName, systemInfo.PhyMemory, systemInfo.Resolution, systemInfo.DotnetVersion, Qsid.Current);
        }

        /// <summary>
        /// Runs on every Loaded of the primary window. When the small-window config says to open
        /// only the small window, it minimizes the main window and shows the small one. For a
        /// primary LayoutWindow it also subscribes to requests to open the small window.
        /// </summary>
        private void OnSmallWindowWhenPrimaryWindowLoaded(object sender, RoutedEventArgs e) {
            var window = sender as Window;
            if (window == null) {
                return;
            }
            if (SmallWindowConfig.Instance.GetValue(ConfigureKeys.DefaultOpen).Equals(DefaultOpenType.OnlySmallWindow.ToString())) {
                window.WindowState = WindowState.Minimized;
                SmallWindowWidget.Instance.AppWindow.Show();
            }
            var win = window as LayoutWindow;
            if (win != null && win.IsPrimary) {
                AppService.ConsoleEvent.OpenSmallWindowEvent += ConsoleEvents_OpenSmallWindowEvent;
            }
        }

        /// <summary>
        /// Order matters on exit. The tray icon is hidden and disposed so it does not linger after
        /// the process ends. Then tracking data is pushed, any trade processes still running are
        /// killed, and the UI thread blocks on the favourites sync until it completes.
        /// </summary>
        private void OnApplicationExit(object sender, ExitEventArgs e) {
            if (SystemButtonGroup.notifyicon != null) {
                SystemButtonGroup.notifyicon.Visible = false;
                SystemButtonGroup.notifyicon.Dispose();
                SystemButtonGroup.notifyicon = null;
            }
            Privotec.BusinessModule.CbsHelpers.PushStatusData();
            PrivotecCbas.Current.PushCacheData();
            PrivotecCbas.Current.PushAll();
            if (trade_commands.TradeProcess != null && !trade_commands.TradeProcess.HasExited) {
                trade_commands.TradeProcess.Kill();
            }
            if (trade_commands.StockTradeWindowProcess != null && !trade_commands.StockTradeWindowProcess.HasExited) {
                trade_commands.StockTradeWindowProcess.Kill();
            }
            AppService.GetService<ISelfStockFun>().SyncNow().Wait();
        }

        /// <summary>
        /// Shows and activates the small window before switching it to the requested tab.
        /// </summary>
        private void ConsoleEvents_OpenSmallWindowEvent(int tabId) {
            SmallWindowWidget.Instance.AppWindow.Show();
            SmallWindowWidget.Instance.AppWindow.Activate();
            SmallWindowWidget.Instance.ShowSpecialTabWindow(tabId);
        }

        /// <summary>
        /// Runs on a pool thread and adds a new NotifyIncomeFirst handler each time it is called.
        /// The handler keeps only messages from subscribed groups and drops Wap duplicates. It
        /// saves the message, signals new mail, clears the New group's popup flag and forwards the
        /// message to NotifyIncomeSecond. It shows a popup only for the five listed groups when
        /// e.IsPopu is set.
        /// </summary>
        private void InitNotify() {
            Task.Run(() => {
                //是否有消息
                var hasMsg = !NotificationManager.Current.HasMessage() ||
                             NotificationSetManger.Current.GetValue((int)Privotec.BusinessModule.GropItemType.New, "popuWindow");
                NotificationManager.NotifyIncomeFirst += (sender, e) => {
                    var gropType = e.data.GropuType;
                    if (NotificationSetManger.Current.GetValue(gropType, "Subscrip")) {
                        if (gropType.Equals((int)Privotec.BusinessModule.GropItemType.Wap) && NotificationManager.Current.IsExist(e.data.Message, gropType)) {
                            return;
                        }
                        NotificationManager.Current.SaveItemData(e.data);
                        AppService.ConsoleEvent.InvokeNotifyIncome(true);
                        NotificationSetManger.Current.SetValue((int)Privotec.BusinessModule.GropItemType.New, "popuWindow", false);
                        NotificationManager.NotifyIncomeSecond?.Invoke(sender, e);
                        if (gropType.Equals((int)Privotec.BusinessModule.GropItemType.Business) ||
                            gropType.Equals((int)Privotec.BusinessModule.GropItemType.System) ||
                            gropType.Equals((int)Privotec.BusinessModule.GropItemType.Active) ||
                            gropType.Equals((int)Privotec.BusinessModule.GropItemType.InDepthInterpretation) ||
                            gropType.Equals((int)Privotec.BusinessModule.GropItemType.FreeInterpretation)) {
                            if (e.IsPopu) {
                                new Privotec.BusinessModule.NotificationPopu().StartPopu(e.data, true);
                            }
                        }
                    }
                };
                if (hasMsg) {
                    AppService.ConsoleEvent.InvokeNotifyIncome(false);
                }
                else {
                    AppService.ConsoleEvent.InvokeNotifyIncome(true);
                }
            });
        }
        /// <summary>
        /// Invoked through the dispatcher, so touching TradeMergeModeTipManager.Instance creates
        /// that singleton on the UI thread before the version check runs.
        /// </summary>
        private async Task InitTipAndGuide() {
            _ = TradeMergeModeTipManager.Instance;
            HandleVersion();
        }

        /// <summary>
        /// 处理新功能引导图
        /// </summary>
        private void HandleVersion() {
            // The previously stored version is copied to LastVersion before the config is
            // overwritten, so later code can compare it with the current one; e.g. stored "2.1"
            // with exe "2.2" leaves LastVersion "2.1" and saves "2.2". When they match, nothing is
            // written.
            string lastVersion = FuncGuideConfigManager.instance.GetValue("LastVersion");
            FuncGuideConfigManager.instance.LastVersion = lastVersion;
            string currVersion = ApplicationHelper.GetExeVersion();
            if (lastVersion != currVersion) {
                FuncGuideConfigManager.instance.SetValue("LastVersion", currVersion);
            }
        }
        /// <summary>
        /// Called from the event bus on every Onlined event, so time zone market info is rebuilt
        /// after each reconnect.
        /// </summary>
        private void ClearDateTimeInfo(OnlinedArg arg) {
            TimeZoneMarketInfoService.instance.Clear();
        }
        /// <summary>
        /// True only hides the reconnect window, false runs the full reconnect process; either way
        /// the work is queued to the UI thread without waiting for it.
        /// </summary>
        private void DataCenter_NotifyReconnetTip(bool isOnlyHideWindow) {
            if (!isOnlyHideWindow) {
                Application.Current.Dispatcher.InvokeAsync(() => {
                    ReConnect.QuoteProcess();
                });
            }
            else {
                Application.Current.Dispatcher.InvokeAsync(() => {
                    ReConnect.QuoteProcessOnlyHideWindow();
                });
            }

        }

        /// <summary>
        /// Only a resume from sleep closes the online sessions; status changes and suspend are just
        /// logged.
        /// </summary>
        private void OnHandlePowerModeChanged(object sender, PowerModeChangedEventArgs e) {
            if (e.Mode == PowerModes.Resume) {
                LogHelper.Quote.LogInfo("OnHandlePowerModeChanged:休眠后唤醒  Mode:Resume");
                CloseAllSessions();
            }
            else if (e.Mode == PowerModes.StatusChange) {
                LogHelper.Quote.LogInfo("OnHandlePowerModeChanged  Mode:StatusChange");
            }
            else if (e.Mode == PowerModes.Suspend) {
                LogHelper.Quote.LogInfo("OnHandlePowerModeChanged  Mode:Suspend");
            }
        }
        /// <summary>
        /// Only an unlock closes the online sessions; other session switches such as lock or logoff
        /// are ignored.
        /// </summary>
        private void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e) {
            if (e.Reason == SessionSwitchReason.SessionUnlock) {
                LogHelper.Quote.LogInfo("SystemEvents_SessionSwitch:系统解锁");
                CloseAllSessions();
            }
        }
        /// <summary>
        /// Shared by resume-from-sleep and session unlock, so both events reset online sessions the
        /// same way.
        /// </summary>
        private void CloseAllSessions() {
            Jalsavan.Sdk.NewProtocol.DataCenter.CloseAllOnlineSession();
        }
        #endregion
    }
}
