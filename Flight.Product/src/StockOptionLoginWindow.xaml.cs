/*
 * Runs the stock option login dialog. It builds a borderless window in code and restores the last
 * company, counter, gateway and account from saved history. It checks the input and starts a login
 * through ITradeLoginService. Progress comes back through the service's Inited and LoginSucceed
 * events, which are attached in the constructor and detached on close. Each handler drops results
 * for any account other than _account. On success it sets the main account, loads contract info,
 * checks the risk agreement, saves history, opens the trade main window and closes. Failures
 * re-enable the inputs and can lead into password-change dialogs.
 */
using Flight.API;
using Flight.Base;
using Flight.BusinessModule;
using Flight.Quote;
using Flight.Sdk;
using Flight.Sdk.Business;
using Privotec.Api.Quotes;
using Privotec.CompositeControl;
using Privotec.CompositeControl.Trade;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using Privotec.UI.StandardWindows;
using Jalsavan.Sdk;
using System.IO;
using System.Windows.Threading;
using System.Windows.Media.Imaging;
using Clipboard = System.Windows.Clipboard;
using DataFormats = System.Windows.DataFormats;
using DragDropEffects = System.Windows.DragDropEffects;
using DragEventArgs = System.Windows.DragEventArgs;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using Point = System.Windows.Point;
using Task = System.Threading.Tasks.Task;

namespace Flight.Product
{
    /// <summary>
    /// All visual content is created in code rather than markup. The theme-change interface is used
    /// only to recolour the drop shadow.
    /// </summary>
    public class StockOptionLoginWindow : TradeWindow, INewThemeColorChangedInterface
    {
        /// <summary>
        /// currentCompany and currentCounter are set together by CompanySelectWindow_Confirm or
        /// SetHistoryAccountConfig. Most actions check them for null before doing anything else.
        /// </summary>
        private ICompany currentCompany { get; set; } //当前期货公司
        private Counter currentCounter { get; set; } //当前柜台
        /// <summary>
        /// This is the chosen trading gateway. It is cleared when a new company is confirmed, so
        /// the next login either picks one at random (simulated companies) or runs a speed test.
        /// </summary>
        public ApiInfo CurrentApiInfo { get; set; }

        /// <summary>
        /// Set true only just before the window closes after a successful login. LoginWindow_Closed
        /// reads it to decide whether to reset the flight state and dispose the trader.
        /// </summary>
        public bool IsLogined;

        private StartType _startType = StartType.StockOptionStart;
        private string _companyName;
        private SettingAccount _settingAccount;
        private string _counterName;
        /// <summary>
        /// Filled by LoadConfig from the saved accounts that pass the stock option/stock filter,
        /// and shrunk by DeleteHistroyAccount. SetDefaultAccount narrows it to the current company
        /// and counter.
        /// </summary>
        public List<SettingAccount> HistoryUsers = new List<SettingAccount>(); //所有期货公司的历史账号列表
        /// <summary>
        /// Holds the account of the login currently in progress. Login_Inited and
        /// Login_LoginSucceed compare incoming accounts against it by reference. LoginWindow_Closed
        /// disposes its trader if the login never finished.
        /// </summary>
        private BrokerAccount _account;
        private Grid mainGrid = new Grid();
        PrivotecIcon privotecIconNetwork = new PrivotecIcon("GeometryGroup.Network", BrushKeys.C2, BrushKeys.C4) { Margin = new Thickness(0, 0, 12, 0), SizePattern = IconSizePattern.Medium, ToolTip = "交易网关" };
        PrivotecIcon privotecIconTradeLoginClose = new PrivotecIcon("GeometryGroup.TradeLoginClose", BrushKeys.C2, BrushKeys.C4) { Margin = new Thickness(0, 0, 12, 0), SizePattern = IconSizePattern.Small };
        StackPanel panelBottom = new StackPanel { Name = "panelBottom", Width = 240, Orientation = Orientation.Vertical, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Top };
        /// <summary>
        /// Kept as a field so RefreashUI can recolour the shadow when the theme changes.
        /// </summary>
        private DropShadowEffect drop = null;
        CompanyTextBox txtCompany = new CompanyTextBox(false) { Width = 240 };
        UserNameTextBox txtAccount = new UserNameTextBox() { Width = 200 };
        Privotec.CompositeControl.Trade.PasswordTextBox txtPwd = new Privotec.CompositeControl.Trade.PasswordTextBox("请输入交易密码") { Width = 184 };
        /// <summary>
        /// Stays null until InitLoginMainGrid creates it. UIIsEnabled and
        /// HandleMoniLoginWindowGrayUI dereference it, so they work only after the constructor has
        /// run InitLoginMainGrid.
        /// </summary>
        TextBlock txtForgetPassword = null;
        Button btnLogin = new Button() { Content = "登录", Width = 250, Height = 30, Margin = new Thickness(0, 12, 0, 4) };
        TextBlock txtLoginMessage = new TextBlock() { VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 12) };

        /// <summary>
        /// The constructor builds the whole window at once. settingAccount is only consulted by
        /// LoadConfig when startType is AccountSwitch; it then picks the company, counter, gateway
        /// and account to preselect.
        /// </summary>
        public StockOptionLoginWindow(string companyName = null,
            SettingAccount settingAccount = null,
            StartType startType = StartType.StockOptionStart) : base(false)
        {
            _startType = startType;
            _companyName = companyName;
            _settingAccount = settingAccount;
            AllowsTransparency = true;
            WindowStyle = WindowStyle.None;
            FontSize = 12;
            HideCaptionBar();

            // Changes the current directory for the whole process, not just this window, to the
            // folder of the entry assembly. Relative paths opened afterwards resolve from there.
            Environment.CurrentDirectory = System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            Width = 324;
            Height = 414;

            Title = "同花顺期货通交易";

            // The window is owned by and centred on the application's main window.
            Owner = Application.Current.MainWindow;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // Registers the login text box style as the implicit TextBox style inside mainGrid.
            // Every TextBox under the grid that has no style of its own picks it up.
            var style = Privotec.UI.ResourcesManager.Current.TradeResources["TextBoxForLogin"] as Style;
            mainGrid.Resources.Add(typeof(TextBox), style);
            mainGrid.SetBackgroundKey(BrushKeys.Transparent);

            // The inner border draws the rounded background. The outer border's 10-pixel thickness
            // leaves room inside the transparent window for the drop shadow to render.
            Border border = new Border()
            {
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(6, 6, 6, 6)
            };
            border.SetBackgroundKey(BrushKeys.F5);
            border.SetBorderBrushKey(BrushKeys.F5);
            border.Child = mainGrid;

            drop = new DropShadowEffect()
            {
                BlurRadius = 12,
                Opacity = 0.4,
                Direction = 10,
                ShadowDepth = 0
            };
            // The shadow colour is read from the theme once here; RefreashUI repeats this on theme
            // changes.
            drop.Color = Theme.SolidColorBrushes[BrushKeys.Drop].Color;

            Border border2 = new Border()
            {
                BorderThickness = new Thickness(10),
                Effect = drop
            };
            border2.Child = border;
            InitLoginMainGrid();
            EnableDragging();
            // Loaded awaits company initialisation before loading the saved configuration. Closed
            // undoes the service subscriptions made below.
            this.Loaded += LoginWindow_Loaded;
            this.Closed += LoginWindow_Closed;
            EscCloseWindowEvent += EscCloseWindow_Event;
            // Appends HotKeyHandle to whatever delegate is already stored instead of replacing it.
            PreviewKeyDownAction = (PreviewKeyDownAction as Action<HotkeyEnum, object, KeyEventArgs>) +
                                   HotKeyHandle;

            Content = border2;

            // The flight state moves to Login only for the ProductQrqs product and when not
            // switching accounts. LoginWindow_Closed resets it to Start under the same
            // not-switching condition if login did not finish.
            if (_startType != StartType.AccountSwitch)
            {
                if (ApiController.Instance.ProductType == ProductType.ProductQrqs)
                {
                    StockOptionUserManager.Current.CurrentFlightState = FlightState.Login;
                }
            }

            // These events belong to a shared service. They must be removed in LoginWindow_Closed,
            // or a closed window would keep receiving login callbacks.
            AppService.GetService<ITradeLoginService>().Inited += Login_Inited;
            AppService.GetService<ITradeLoginService>().LoginSucceed += Login_LoginSucceed;
        }

        /// <summary>
        /// Esc takes the same path as the close icon. Null arguments are fine because that handler
        /// ignores them.
        /// </summary>
        private void EscCloseWindow_Event(object sender, EventArgs e)
        {
            PrivotecIconTradeLoginClose_MouseDown(null, null);
        }

        /// <summary>
        /// The company box raises RemoveAccount with the SettingAccount as sender. Any other sender
        /// becomes null and DeleteHistroyAccount ignores it.
        /// </summary>
        private void TxtCompany_RemoveAccount(object sender, EventArgs e)
        {
            var settingAccount = sender as SettingAccount;
            DeleteHistroyAccount(settingAccount);
        }

        /// <summary>
        /// Besides deleting the history entry, this blanks the account box when the removed entry
        /// is the account currently shown.
        /// </summary>
        private void TxtAccount_RemoveAccount(object sender, EventArgs e)
        {
            var settingAccount = sender as SettingAccount;
            DeleteHistroyAccount(settingAccount);
            if (settingAccount != null && txtAccount.Text == settingAccount.Account)
            {
                txtAccount.Text = string.Empty;
            }
        }

        /// <summary>
        /// Deletes the entry from persisted history and from HistoryUsers. Null input is ignored.
        /// Only the first in-memory entry with the same company, counter and account is removed.
        /// </summary>
        private void DeleteHistroyAccount(SettingAccount settingAccount)
        {
            if (settingAccount == null)
            {
                return;
            }

            var account = settingAccount.Account;
            var companyId = settingAccount.CompanyID;
            // The persisted-history call takes the counter ID as a string, while the in-memory
            // match below compares it as an int.
            var counterId = settingAccount.CounterID.ToString();

            TradeAccountSelectManager.DeleteHistoryConfig(companyId, counterId, account);
            // This removes the history entry with the same company, counter and account.
            var historyAccount = HistoryUsers.FirstOrDefault(r => r.CompanyID == companyId && r.CounterID == settingAccount.CounterID && r.Account == account);
            if (historyAccount != null)
            {
                HistoryUsers.Remove(historyAccount);
            }
        }

       
        /// <summary>
        /// Loads the company info list only when it is still empty. It then shows the company's
        /// customer phone in a dialog if one is recorded, or a generic message if not, and finally
        /// sends a click event.
        /// </summary>
        private async void ForgetPassword_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (QuerySupport.CompanyInfos.Count == 0)
            {
                await QuerySupport.LoadCompanyInfo();
            }

            if (currentCompany == null)
            {
                txtLoginMessage.Text = "请先选择期货公司!";
                return;
            }
            // Matching is by exact company name. No match, or an empty phone, falls through to the
            // dialog without a number.
            var companyInfo = QuerySupport.CompanyInfos.Find(x => x.CompanyName.Equals(currentCompany.CompanyName));
            if (companyInfo == null || string.IsNullOrEmpty(companyInfo.CustomerPhone))
            {
                DialogWindowShow.OnlyLeftButtonShow("找回交易账号或密码，请联系" + currentCompany.CompanyName + "客服。",
                    null, null, "找回账号/密码");
            }
            else
            {
                DialogWindowShow.OnlyLeftButtonShow($"找回交易账号或密码，请联系{currentCompany.CompanyName}客服 : {companyInfo.CustomerPhone}。", null, null, "找回账号/密码");
            }
            
            CbasCenter.SendCbas((int)PageId.股票期权登录窗口, FKeyInput.MouseDown, FMouseInput.LeftDown,
                new string[] { "股票期权交易", "忘记密码" });
        }

        /// <summary>
        /// Opens the account-opening page whose address HttpManager resolves, then records the
        /// click.
        /// </summary>
        private void OnOperationMouseDown(object sender, MouseButtonEventArgs e)
        {
            ExplorerHelper.OpenHttp(HttpManager.GetReplaceUrl(UrlType.StockOptionOpenAccountForm));
            CbasCenter.SendCbas((int)PageId.股票期权登录窗口, FKeyInput.MouseDown, FMouseInput.LeftDown,
                new string[]
                {
                    "股票期权交易",
                    "登录框",
                    "期货开户",
                });
        }

        /// <summary>
        /// For the TradeMainWindowVisible hotkey while this window is visible, it closes both
        /// drop-downs. Under ProductQrqs it also asks the host to open the trade main window and
        /// marks the key handled. Enter is checked separately and starts a login only while the
        /// login button is enabled.
        /// </summary>
        private void HotKeyHandle(HotkeyEnum hotkeyEnum, object sender, KeyEventArgs e)
        {
            if (hotkeyEnum == HotkeyEnum.TradeMainWindowVisible && IsVisible)
            {
                txtCompany?.SetPopupIsOpen(false);
                txtAccount?.SetPopupIsOpen(false);

                if (ApiController.Instance.ProductType == ProductType.ProductQrqs)
                {
                    ApiController.Instance.SendAsync(MsgType.OpenTradeMainWindow, "TradeMainWindowVisible");
                    e.Handled = true;
                }
            }
            // UIIsEnabled(false) disables btnLogin during a login, so repeated Enter presses do
            // not start a second attempt.
            if (e.Key == Key.Enter && btnLogin.IsEnabled)
            {
                ReqLoginHandle(sender, e);
            }
        }


        /// <summary>
        /// 登录窗口的LoadEvent
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void LoginWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // A transparent window background lets the rounded border and its shadow show through.
            this.SetBackgroundKey(BrushKeys.Transparent);
            this.SetBorderBrushKey(BrushKeys.Transparent);

            // LoadConfig looks companies up in CompanyCollection.Companies, so company
            // initialisation must be awaited first.
            await QuerySupport.InitCompany();
            LoadConfig();
            Activate();
        }

        /// <summary>
        /// 登录窗口的CloseEvent
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LoginWindow_Closed(object sender, EventArgs e)
        {
            // An unfinished login outside account switching returns the flight state to Start.
            // After success, IsLogined skips this.
            if (!IsLogined && _startType != StartType.AccountSwitch)
            {
                StockOptionUserManager.Current.CurrentFlightState = FlightState.Start;
            }

            Privotec.UI.ResourcesManager.Current.ClearResource();

            // Disposes the trader of a login that was started but never succeeded. If no login was
            // tried, _account is null and nothing is disposed.
            if (!IsLogined && _account != null)
            {
                AppService.GetService<ITradeLoginService>().DisposeTrader(_account);
            }
            AppService.GetService<ITradeLoginService>().Inited -= Login_Inited;
            AppService.GetService<ITradeLoginService>().LoginSucceed -= Login_LoginSucceed;
        }

        /// <summary>
        /// 打开主版窗口
        /// </summary>
        private void OpenTradeMainWindow()
        {
            // Records the event and saves the current company, counter, gateway and account as
            // history. It then closes every window owned by this one before creating the trade
            // main window.
            CbasCenter.SendCbas((int)PageId.股票期权交易窗口, FKeyInput.MouseDown, FMouseInput.LeftDown,
                new string[] { "股票期权交易", "下单板" });
            var company = txtCompany.Text;
            SaveConfig(company, txtAccount.Text.Trim().ToString());
            // Owned dialogs are closed here because this window closes right after the main window
            // opens.
            foreach (Window window in OwnedWindows)
            {
                window.Close();
            }
            try
            {
                var tradeMainWindow = new StockOptionTradeMainWindow(true);
                tradeMainWindow.ContentRendered += OnWindowContentRendered;
                // Outside ProductQrqs the trade window becomes the application's main window with
                // OnMainWindowClose shutdown, so closing it ends the program. Under ProductQrqs
                // the existing main window stays.
                if (ApiController.Instance.ProductType != ProductType.ProductQrqs)
                {
                    Application.Current.MainWindow = tradeMainWindow;
                    Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
                }


                // For ProgramStart, AccountLogin and StockOptionStart the window is simply shown.
                // Any other start type shows it at zero opacity and hides it at once, so it is
                // created and laid out without appearing. Opacity is restored for a later Show.
                if (StockOptionUserManager.Current.CurrentStartType != StartType.ProgramStart && 
                    StockOptionUserManager.Current.CurrentStartType != StartType.AccountLogin && 
                    StockOptionUserManager.Current.CurrentStartType != StartType.StockOptionStart)
                    {
                    tradeMainWindow.Opacity = 0;
                    tradeMainWindow.Show();
                    tradeMainWindow.Hide();
                    tradeMainWindow.Opacity = 1;
                }
                else
                {
                    tradeMainWindow.Show();
                }
            }
            catch (Exception ex)
            {
                // Construction or display errors are logged and swallowed. The caller still marks
                // the login done and closes this window.
                APMLogger.AddTradeExceptionAndLocal(ex, "StockOptionLoginWindow.OpenTradeMainWindow",
                    ex.ToString() ?? "");
            }
        }
        
        /// <summary>
        /// 键盘Handle
        /// </summary>
        /// <param name="hotkeyEnum"></param>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        public void WindowHotKeyHandle(HotkeyEnum hotkeyEnum, object obj, KeyEventArgs e)
        {
            // A public Enter-only handler with the same guard as HotKeyHandle: login starts only
            // while the button is enabled.
            if (e.Key == Key.Enter && btnLogin.IsEnabled)
            {
                ReqLoginHandle(obj, e);
            }
        }

        /// <summary>
        /// 修改期货公司
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnModifyCompany(object sender, EventArgs e)
        {
            // Records the click, then does nothing if the company list has not been loaded.
            CbasCenter.SendCbas((int)PageId.股票期权登录窗口, FKeyInput.MouseDown, FMouseInput.LeftDown,
                new string[] { "选择期货公司", "交易登录框" });
            if (CompanyCollection.Companies == null)
            {
                return;
            }

            // Passes "" and 0 when nothing is selected. Otherwise the select window receives the
            // current company and counter IDs.
            var currentCompanyID = currentCompany == null ? "" : currentCompany.CompanyID;
            var currentCounterID = currentCounter == null ? 0 : currentCounter.CounterID;
            CompanySelectWindow mySelectClient = new CompanySelectWindow(false, CompanyType.StockOption)
            {
                Owner = this,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            // Confirm is attached before the window is shown, so a choice reaches
            // CompanySelectWindow_Confirm. SetFocus runs only after the modal dialog returns.
            mySelectClient.Confirm += CompanySelectWindow_Confirm;
            mySelectClient.Show(currentCompanyID, currentCounterID);
            mySelectClient.ShowDialog();
            SetFocus();
        }

        /// <summary>
        /// 选择期货公司
        /// </summary>
        /// <param name="company"></param>
        /// <param name="counter"></param>
        private void CompanySelectWindow_Confirm(ICompany company, Counter counter)
        {
            // The grey-out check reads currentCompany, so it has to run after the company is
            // assigned. The company box then shows the counter's name, not the company's.
            txtLoginMessage.Text = "";
            currentCompany = company;
            HandleMoniLoginWindowGrayUI();
            currentCounter = counter;
            txtCompany.Text = counter.CounterName;

            // Replaces the counter's gateway list with the one held in CompanyCollection when that
            // lookup returns entries. An empty result keeps the existing list.
            var getServerApiInfoList = GetServerApiInfos(company.CompanyID, currentCounter.CounterID);
            if (getServerApiInfoList.Count != 0)
            {
                currentCounter.ApiInfos = getServerApiInfoList;
            }

            // The gateway is cleared before SetDefaultAccount, which may set it again from the
            // first matching history account.
            CurrentApiInfo = null;
            SetDefaultAccount();
            txtAccount.UpdateUserPopup(currentCompany, currentCounter);
            panelBottom.Visibility = Visibility.Visible;
            SetFocus();
        }

        /// <summary>
        /// 设置交易网络
        /// </summary>
        /// <param name="apiInfo"></param>
        private void NetWorkSelectWindow_Complete(ApiInfo apiInfo)
        {
            // A null choice keeps the previously selected gateway.
            if (apiInfo == null)
            {
                return;
            }

            this.CurrentApiInfo = apiInfo;
        }


        /// <summary>
        /// Requires a company. After recording the click it quietly returns if there is no counter
        /// or gateway list. Otherwise it opens the gateway picker modally with the current choice.
        /// </summary>
        private void PrivotecIconNetwork_MouseDown(object sender, RoutedEventArgs e)
        {
            if (currentCompany == null)
            {
                txtLoginMessage.Text = "请先选择期货公司！";
                return;
            }
            CbasCenter.SendCbas((int)PageId.股票期权交易窗口, FKeyInput.MouseDown, FMouseInput.LeftDown,
                new string[]
                {
                    "股票期权交易",
                    "登录框",
                    "交易网关配置",
                });
            txtLoginMessage.Text = "";
            if (currentCounter == null || currentCounter.ApiInfos == null)
            {
                return;
            }

            var netWorkSelectWindow = new NetWorkSelectWindow()
            {
                Owner = this,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            netWorkSelectWindow.LoadApiInfo(currentCounter, CurrentApiInfo);
            netWorkSelectWindow.Complete += NetWorkSelectWindow_Complete;
            netWorkSelectWindow.ShowDialog();
        }
        

        //点击登录按钮
        private async void ReqLoginHandle(object obj, RoutedEventArgs e)
        {
            if (currentCompany == null)
            {
                txtLoginMessage.Text = "请先选择期货公司！";
                return;
            }

            if (currentCounter == null)
            {
                txtLoginMessage.Text = "请选择柜台！";
                return;
            }

            var accountID = txtAccount.Text.Trim();
            var pwd = txtPwd.Text.Trim();

            if (string.IsNullOrEmpty(accountID))
            {
                txtLoginMessage.Text = "账号不能为空！";
                return;
            }

            if (string.IsNullOrEmpty(pwd))
            {
                txtLoginMessage.Text = "密码不能为空！";
                return;
            }
            // From here the inputs are disabled. LoginFailed and InitContractInfosFaild are the
            // paths shown that turn them back on.
            UIIsEnabled(false);

            // For a simulated company, users not recognised by InnerUser.IsInner always get a
            // random gateway, ignoring any selection; users it recognises keep theirs unless none
            // is set. Gateways whose name contains the test marker are excluded first. For
            // example, with three gateways of which one is a test entry, Next(0, 2) picks index 0
            // or 1.
            if (CompanyCollection.IsMoNi(currentCompany.CompanyID))
            {
                if (CurrentApiInfo == null || !InnerUser.IsInner())
                {
                    var list = currentCounter.ApiInfos.FindAll(x => !x.ApiName.Contains("测试"));

                    var randomService = new Random();
                    var index = randomService.Next(0, list.Count);
                    CurrentApiInfo = list[index];
                }
            }
            else
            {
                // A real company keeps a gateway the user already picked. Only when none is set
                // does the speed test choose one.
                if (CurrentApiInfo == null)
                {
                    //测试交易地址
                    CurrentApiInfo = await TestSpeed(currentCounter);
                }
            }

            txtLoginMessage.Text = "正在登录...";

            LogHelper.Trade.LogInfo("Begin login...");
            // For company and counter pairs accepted by TradeHelper.IsXJYXone, the account ID is
            // zero-padded on the left to 12 characters. For example, "12345" becomes
            // "000000012345". Longer IDs are left unchanged.
            if (TradeHelper.IsXJYXone(currentCompany.CompanyID, currentCounter.CounterID))
            {
                accountID = accountID.PadLeft(12, '0');
            }

            var account = new BrokerAccount()
            {
                CompanyID = currentCompany.CompanyID,
                CounterID = currentCounter.CounterID,
                AccountID = accountID,
                Password = pwd
            };
            // Stored before the call so the Inited and LoginSucceed handlers can tell this attempt
            // apart from any other.
            _account = account;
            // Only the error result is handled here. Success continues through the service's
            // Inited and LoginSucceed events.
            var result = await AppService.GetService<ITradeLoginService>().BeginLoginWithRetry(account, UseTraderMember.Login, true, false);

            if (result.IsError == true)
            {
                LoginFailed(result, account);
                return;
            }

            // Later progress messages are written by Login_Inited and TestSpeed.
            txtLoginMessage.Text = "正在初始化合约...";
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PrivotecIconTradeLoginClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Closing runs LoginWindow_Closed, which disposes an unfinished login and detaches the
            // service events.
            Close();
        }

        /// <summary>
        /// Updates the login button. For non-simulated companies a changed account also clears the
        /// password, so it is not reused for another account. Simulated companies keep their fixed
        /// password.
        /// </summary>
        private void OnAccountChanged(object sender, TextChangedEventArgs e)
        {
            SetLoginButtonStatus();
            if (currentCompany != null && !CompanyCollection.IsMoNi(currentCompany.CompanyID))
            {
                txtPwd.Text = "";
            }
        }

        private void txtPwd_PasswordChanged(object sender, RoutedEventArgs e)
        {
            SetLoginButtonStatus();
        }

        /// <summary>
        /// 埋点窗口内容已经布局和渲染完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnWindowContentRendered(object sender, EventArgs e)
        {
            // Attached to both the trade main window and the agreement window. It records the
            // contract-init step with the main broker account's ID and the gateway IP.
            APMTradeLogin.MarkLoginStep(TradeLoginStep.QuoteContractInitSucceed, currentCompany, currentCounter, AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount()?.AccountID, CurrentApiInfo?.TradeIP);
        }

        #region 种类变化

        /// <summary>
        /// 获取标题控件
        /// </summary>
        /// <returns></returns>
        private StackPanel GetTopPanel()
        {
            // Builds the top row: right-aligned gateway and close icons, then the logo and the
            // title stacked below them.
            var result = new StackPanel();

            var panel2 = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0, 12, 0, 0),
                Height = 16,
            };
            panel2.Children.Add(privotecIconNetwork);
            privotecIconNetwork.MouseDown += PrivotecIconNetwork_MouseDown;
            panel2.Children.Add(privotecIconTradeLoginClose);
            privotecIconTradeLoginClose.MouseDown += PrivotecIconTradeLoginClose_MouseDown;

            var panel4 = new StackPanel()
            {
                Margin = new Thickness(0, 12, 0, 0)
            };

            //龙头
            var strLongTouFile = Path.Combine(ApplicationHelper.BaseDirectory, "FutureRes/thsqhtlogo.png");
            // Path.Combine with the base directory gives an absolute path, which the Uri
            // constructor needs here.
            var imgLongTou = new Image()
            {
                Source = new BitmapImage(new Uri(strLongTouFile)),
                Width = 72,
                Height = 72,
                VerticalAlignment = VerticalAlignment.Top
            };

            var txtName = new TextBlock()
            {
                Text = "期货通股票期权交易",
                TextAlignment = TextAlignment.Center,
                FontSize = 18,
                Margin = new Thickness(0, 12, 0, 0)
            };
            txtName.SetForegroundKey(BrushKeys.C2);
            panel4.Children.Add(imgLongTou);
            panel4.Children.Add(txtName);

            result.Children.Add(panel2);
            result.Children.Add(panel4);
            return result;
        }

        /// <summary>
        /// Requires both a company and a counter, with the same messages as login, then opens
        /// CondiAdressSelectWindow modally for them.
        /// </summary>
        private void PrivotecIconCondiAddress_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (currentCompany == null)
            {
                txtLoginMessage.Text = "请先选择期货公司！";
                return;
            }
            if (currentCounter == null)
            {
                txtLoginMessage.Text = "请选择柜台！";
                return;
            }
            var condiAdressSelectWindow = new CondiAdressSelectWindow(currentCompany, currentCounter)
            {
                Owner = this
            };
            condiAdressSelectWindow.ShowDialog();
        }

        #endregion


        #region Event

        /// <summary>
        /// 初始化页面
        /// </summary>
        private void InitLoginMainGrid()
        {
            // Row 0 holds the title panel and row 1 the form, at fixed heights of 168 and 266.
            mainGrid.AddRows(new GridLength(168), new GridLength(266));

            #region 上面部分
            mainGrid.AddChildFLight(GetTopPanel(), row: 0);
            #endregion

            #region 期货公司
            // Picking a company from the text box's history raises Confirm, which takes the same
            // path as the selection dialog.
            txtCompany.OnModifyCompany += OnModifyCompany;
            txtCompany.Confirm += CompanySelectWindow_Confirm;
            txtCompany.RemoveAccount += TxtCompany_RemoveAccount;
            var panelCompany = new LoginStackpanel();
            panelCompany.Children.Add(txtCompany);
            panelBottom.Children.Add(panelCompany);
            // Each input is followed by a separate LoginBorder whose colour follows that input's
            // focus.
            panelBottom.Children.Add(CreateFocusBorder(txtCompany));

            #endregion

            #region 账号
            PrivotecIcon iconAccount = new PrivotecIcon("GeometryGroup.AccountNew", BrushKeys.C3, BrushKeys.C3)
            {
                Margin = new Thickness(0, 0, 8, 0),
                SizePattern = IconSizePattern.Medium,
            };
            // Account edits refresh the login button and may clear the password; see
            // OnAccountChanged.
            txtAccount.AccountChanged += OnAccountChanged;
            txtAccount.RemoveAccount += TxtAccount_RemoveAccount;

            var panelAccount = new LoginStackpanel();
            panelAccount.Children.Add(iconAccount);
            panelAccount.Children.Add(txtAccount);
            panelBottom.Children.Add(panelAccount);
            panelBottom.Children.Add(CreateFocusBorder(txtAccount));
            #endregion

            #region 密码
            PrivotecIcon iconPassword = new PrivotecIcon("GeometryGroup.PasswordNew", BrushKeys.C3, BrushKeys.C3)
            {
                Margin = new Thickness(0, 0, 8, 0),
                SizePattern = IconSizePattern.Medium,
            };

            var panelPassword = new LoginStackpanel();
            panelPassword.Children.Add(iconPassword);
            panelPassword.Children.Add(txtPwd);
            panelBottom.Children.Add(panelPassword);
            panelBottom.Children.Add(CreateFocusBorder(txtPwd));
            // Password edits only refresh the login button.
            txtPwd.PasswordChanged += txtPwd_PasswordChanged;

            #endregion

            #region 开户忘记密码
            // LastChildFill is off, so the forgot-password link stays at the left edge and the
            // account-opening link at the right.
            DockPanel operationDockpanel = new DockPanel
            {
                Margin = new Thickness(0, 5, 0, 0),
                LastChildFill = false,
            };

            // 忘记密码
            txtForgetPassword = new TextBlock
            {
                Text = "忘记账号/密码",
                Cursor = Cursors.Hand,
                Width = 90,
            };
            txtForgetPassword.SetForegroundKey(BrushKeys.Gray5);
            txtForgetPassword.MouseDown += ForgetPassword_MouseDown;
            operationDockpanel.AddChild(txtForgetPassword, Dock.Left);


            //开户
            TextBlock txtOperation = new TextBlock
            {
                Text = "股票期权开户",
                FlowDirection = FlowDirection.RightToLeft,
                Cursor = Cursors.Hand,
                Width = 80,
                HorizontalAlignment = HorizontalAlignment.Right
            };
            txtOperation.MouseDown += OnOperationMouseDown;
            txtOperation.SetForegroundKey(BrushKeys.L4);

            operationDockpanel.AddChild(txtOperation, Dock.Right);

            panelBottom.Children.Add(operationDockpanel);
            #endregion

            #region 登录按钮
            btnLogin.VerticalAlignment = VerticalAlignment.Center;
            btnLogin.HorizontalAlignment = HorizontalAlignment.Center;
            // The style is applied first; the size and font set after it override whatever the
            // style supplies.
            btnLogin.SetValue(StyleProperty, Privotec.UI.ResourcesManager.Current.TradeResources["BtnDefault"]);
            btnLogin.Width = 240;
            btnLogin.Height = 34;
            btnLogin.FontSize = 16;
            btnLogin.Cursor = Cursors.Hand;

            // Button clicks and the Enter key both go through ReqLoginHandle.
            btnLogin.Click += ReqLoginHandle;
            panelBottom.Children.Add(btnLogin);
            txtLoginMessage.SetForegroundKey(BrushKeys.Gold7);
            panelBottom.Children.Add(txtLoginMessage);
            #endregion

            mainGrid.AddChildFLight(panelBottom, row: 1);
        }

        //聚焦边框
        private LoginBorder CreateFocusBorder(System.Windows.Controls.Control control)
        {
            // Returns a border the caller places next to the control, rather than one that wraps
            // it. The handlers keep a reference to it and switch its brush between L4 on focus and
            // Gray3 on blur.
            var border = new LoginBorder();
            control.GotFocus += (sender, e) => border.SetBorderBrushKey(BrushKeys.L4);
            control.LostFocus += (sender, e) => border.SetBorderBrushKey(BrushKeys.Gray3);
            return border;
        }

        /// <summary>
        /// 设置登陆按钮是否可用
        /// </summary>
        private void SetLoginButtonStatus()
        {
            // The button is enabled only when neither account nor password is empty or whitespace.
            // ReqLoginHandle still re-checks them after trimming.
            if (string.IsNullOrWhiteSpace(this.txtAccount.Text))
            {
                this.btnLogin.IsEnabled = false;
                return;
            }
            if (string.IsNullOrWhiteSpace(this.txtPwd.Text))
            {
                this.btnLogin.IsEnabled = false;
                return;
            }
            this.btnLogin.IsEnabled = true;
        }

        private void SetFocus()
        {
            // Focus goes to the first gap in this order: company, then the login button if a
            // password exists, then the password if an account exists, else the account box.
            if (string.IsNullOrWhiteSpace(this.txtCompany.Text))
            {
                this.txtCompany.SetFocus();
                return;
            }
            if (!string.IsNullOrWhiteSpace(this.txtPwd.Text))
            {
                this.btnLogin.Focus();
                return;
            }
            if (!string.IsNullOrWhiteSpace(this.txtAccount.Text))
            {
                this.txtPwd.Focus();
            }
            else
            {
                this.txtAccount.Focus();
            }
        }

        /// <summary>
        /// 读取信息
        /// </summary>
        private async void LoadConfig()
        {
            // accountID is set only on the AccountSwitch path with a settingAccount. The finally
            // block passes it on to SetDefaultAccount.
            string accountID = null;
            try
            {
                // This early return still runs the finally block, so the account list, grey-out
                // and focus are refreshed even when a company is already chosen.
                if (currentCompany != null)
                {
                    return;
                }

                var lastLogin = TradeAccountSelectManager.HistroyLoginConfig.StockOptionLastLoginModel;
                List<SettingAccount> settingAccountList = null;
                
                settingAccountList = TradeAccountSelectManager.HistroyLoginConfig.SettingAccounts;
                
                // Only saved accounts that CompanyCollection classifies as stock option or stock
                // accounts are kept. A temporary BrokerAccount is built for each one just for that
                // check.
                settingAccountList = settingAccountList.FindAll(o => CompanyCollection.IsStockOptionOrStockAccount(new BrokerAccount
                {
                    AccountID = o.Account,
                    CompanyID = o.CompanyID,
                    CounterID = o.CounterID,
                }));

                if (lastLogin != null)
                {
                    // SetHistoryAccountConfig throws when the company or counter is missing; the
                    // error is logged here. A missing counter leaves currentCompany set and
                    // currentCounter null, so SetDefaultAccount then does nothing.
                    try
                    {
                        var lastCompanyID = lastLogin.CompanyID;
                        var lastCounterID = lastLogin.CounterID;
                        var lastApiId = lastLogin.ApiID;
                        var lastName = lastLogin.Name;
                        // AccountSwitch with a given settingAccount uses its company, counter and
                        // gateway, shows its counter's name, and remembers its account for
                        // preselection. If its counter cannot be found, the last login is used
                        // instead.
                        if (_startType == StartType.AccountSwitch)
                        {
                            if (_settingAccount == null)
                            {
                                SetHistoryAccountConfig(lastCompanyID, lastCounterID, lastApiId, lastName);
                            }
                            else
                            {
                                accountID = _settingAccount.Account;
                                var counterName = CompanyCollection.Companies
                                    .Find(x => x.CompanyID == _settingAccount.CompanyID)
                                    ?.CounterList.Find(y => y.CounterID == _settingAccount.CounterID);
                                if (counterName != null)
                                {
                                    SetHistoryAccountConfig(_settingAccount.CompanyID, _settingAccount.CounterID, _settingAccount.ApiID, counterName.CounterName);
                                }
                                else
                                {
                                    SetHistoryAccountConfig(lastCompanyID, lastCounterID, lastApiId, lastName);
                                }
                            }
                        }
                        else
                        {
                            SetHistoryAccountConfig(lastCompanyID, lastCounterID, lastApiId, lastName);
                        }
                    }
                    catch (Exception ex)
                    {
                        APMLogger.AddTradeExceptionAndLocal(ex, "StockOptionLoginWindow.LoadConfig", ex.ToString() ?? "");
                    }

                }

                
                // Each control gets its own copy of the history, so changes to HistoryUsers do not
                // show up in the drop-downs.
                if (settingAccountList != null && settingAccountList.Count > 0)
                {
                    HistoryUsers.Clear();
                    HistoryUsers.AddRange(settingAccountList);
                    txtCompany.HistoryCompany = new List<SettingAccount>(HistoryUsers.ToArray());
                    txtAccount.HistoryUsers = new List<SettingAccount>(HistoryUsers.ToArray());
                }
                else
                {
                    // With no history the account list is cleared. An AccountSwitchFromSwitcher
                    // start shows _counterName in the company box.
                    txtAccount.RefrashControl(null);
                    txtCompany.HistoryCompany = new List<SettingAccount>();
                    if (_startType == StartType.AccountSwitchFromSwitcher)
                    {
                        txtCompany.Text = _counterName;
                    }
                }
            }
            finally
            {
                // Invoke runs synchronously. Account preselection therefore finishes before the
                // grey-out below, which may fill the password, and before SetFocus reads the box
                // contents.
                this.Dispatcher.Invoke(() =>
                {
                    SetDefaultAccount(accountID);
                    txtAccount.UpdateUserPopup(currentCompany, currentCounter);
                });

                HandleMoniLoginWindowGrayUI();
                
                SetFocus();
            }
        }

        /// <summary>
        /// Resolves the company, then the counter, throwing when either is missing. It refreshes
        /// the counter's gateway list from CompanyCollection when that has entries. It then selects
        /// the gateway with the saved ID and shows the given name in the company box.
        /// </summary>
        private void SetHistoryAccountConfig(string companyID, int counterID, int apiID, string name)
        {
            var thscompany = CompanyCollection.Companies
                .Find(x => x.CompanyID == companyID);
            if (thscompany == null)
            {
                throw new Exception($"找不到期商信息 CompanyID : {companyID}");
            }

            currentCompany = thscompany;
            currentCounter = currentCompany.CounterList.Find(x => x.CounterID == counterID);
            if (currentCounter == null)
            {
                throw new Exception($"{currentCompany.CompanyName} 找不到柜台信息 CounterID : {counterID}");
            }

            var getServerApiInfoList =
                GetServerApiInfos(companyID, currentCounter.CounterID);
            if (getServerApiInfoList.Count != 0)
            {
                currentCounter.ApiInfos = getServerApiInfoList;
            }

            // An unknown saved gateway ID leaves CurrentApiInfo null, so the next login falls back
            // to a random pick or a speed test.
            CurrentApiInfo = currentCounter.ApiInfos.Find(x => x.ApiID == apiID);
            txtCompany.Text = name;
        }

        /// <summary>
        /// 获取服务器返回的apiInfoList
        /// </summary>
        /// <param name="companyId"></param>
        /// <param name="counterId"></param>
        /// <returns></returns>
        private List<ApiInfo> GetServerApiInfos(string companyId, int counterId)
        {
            // Returns an empty list when companies are not loaded or the company or counter ID is
            // unknown. Callers replace a counter's gateways only when the result is non-empty.
            var result = new List<ApiInfo>();
            if (CompanyCollection.Companies == null || !CompanyCollection.Companies.Any())
            {
                return result;
            }

            var company = CompanyCollection.Companies.FirstOrDefault(f => f.CompanyID == companyId);
            if (company != null)
            {
                var curCounter = company.CounterList.FirstOrDefault(f => f.CounterID == counterId);
                if (curCounter != null)
                {
                    result = curCounter.ApiInfos;
                }
            }

            return result;
        }

        /// <summary>
        /// Saves the last-login model (name, company, counter, gateway) first, then adds the
        /// account to history when it is non-empty. If company, counter or gateway is null, the
        /// exception is logged and nothing after it is saved.
        /// </summary>
        public void SaveConfig(string companyName, string currentAccount)
        {
            try
            {
                var dir = new Dictionary<string, string>
                {
                    {"name", companyName},
                    {"companyID", currentCompany.CompanyID}
                };
                dir.Add("counterID", currentCounter.CounterID.ToString());

                dir.Add("apiID", CurrentApiInfo.ApiID.ToString());

                TradeAccountSelectManager.AddStockOptionHistoryConfig(new LastLoginModel()
                {
                    Name = companyName,
                    CompanyID = currentCompany.CompanyID,
                    CounterID = currentCounter.CounterID,
                    ApiID = CurrentApiInfo.ApiID,
                });
                // An empty account still updates the last company, counter and gateway; only the
                // account history is skipped.
                if (string.IsNullOrEmpty(currentAccount))
                {
                    return;
                }

                var companyID = currentCompany.CompanyID;
                TradeAccountSelectManager.AddHistoryConfig(new SettingAccount()
                {
                    Account = currentAccount,
                    CompanyID = companyID,
                    CounterID = currentCounter.CounterID,
                    ApiID = CurrentApiInfo.ApiID,
                });
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "LoginWindow.SaveConfig", ex.ToString() ?? "");
            }
        }
        #endregion

        /// <summary>
        /// 设置当前账号
        /// </summary>
        private async void SetDefaultAccount(string historyAccount = null)
        {
            // Without both a company and a counter nothing changes. Otherwise the drop-down is
            // refilled with the history entries for that pair. The requested account is shown if
            // present, else the first entry. With no entries the password is cleared.
            if (currentCompany != null && currentCounter != null)
            {
                var listAccount = HistoryUsers.Where(r => r.CompanyID == currentCompany.CompanyID
                                                    && r.CounterID == currentCounter.CounterID).ToList();
                txtAccount.RefrashControl(listAccount);

                if (listAccount != null && listAccount.Any())
                {
                    if (historyAccount == null)
                    {
                        //设置为第一个账号
                        txtAccount.Text = listAccount.First().Account;
                    }
                    else
                    {
                        var account = listAccount.Find(o => o.Account == historyAccount);
                        if (account == null)
                        {
                            //设置为第一个账号
                            txtAccount.Text = listAccount.First().Account;
                        }
                        else
                        {
                            txtAccount.Text = account.Account;
                        }
                    }
                    // The gateway always comes from the first entry, not the shown one. For
                    // example, with entries A (gateway 2) and B (gateway 5) and historyAccount B,
                    // the box shows B while CurrentApiInfo is gateway 2.
                    CurrentApiInfo = currentCounter.ApiInfos.Find(o => o.ApiID == listAccount.First().ApiID);
                }
                else
                {
                    //清空密码
                    txtPwd.Text = "";
                }
            }
        }

        #region 模拟交易界面灰化
        /// <summary>
        /// 模拟交易的界面灰化
        /// </summary>
        private void HandleMoniLoginWindowGrayUI()
        {
            // Greying applies only to a simulated company for users not recognised by
            // InnerUser.IsInner. In every other case the account box, its drop-down button and the
            // password are enabled, and the forgot link is shown.
            var isMoniJY = false;
            if (currentCompany != null && CompanyCollection.IsMoNi(currentCompany.CompanyID)
                                           && !InnerUser.IsInner())
            {
                isMoniJY = true;
            }

            if (!isMoniJY)
            {
                txtAccount.button.IsEnabled = true;
                txtPwd.IsEnabled = true;
                txtAccount.IsEnabled = true;
                txtForgetPassword.Visibility = Visibility.Visible;
                return;
            }

            // Simulated logins lock both fields and, when the password is empty, fill it with a
            // fixed value so SetLoginButtonStatus can enable the button.
            txtForgetPassword.Visibility = Visibility.Hidden;
            txtPwd.IsEnabled = false;
            txtAccount.IsEnabled = false;
            if (string.IsNullOrEmpty(txtPwd.Text))
            {
                txtPwd.Text = "888888888";
                txtPwd.IsEnabled = false;
            }
        }
        #endregion

        #region 登录

        /// <summary>
        /// Toggles every input, the login button, the forgot link, and the close and gateway icons
        /// together. While a login runs, the window cannot be reconfigured or closed from its
        /// icons.
        /// </summary>
        private void UIIsEnabled(bool isEnabled)
        {
            txtCompany.IsEnabled = isEnabled;
            btnLogin.IsEnabled = isEnabled;
            txtAccount.IsEnabled = isEnabled;
            txtPwd.IsEnabled = isEnabled;
            txtForgetPassword.IsEnabled = isEnabled;
            privotecIconTradeLoginClose.IsEnabled = isEnabled;
            privotecIconNetwork.IsEnabled = isEnabled;
        }

        /// <summary>
        /// 登录失败
        /// </summary>
        /// <param name="loginResult"></param>
        private async Task LoginFailed(ResultInfo loginResult, Flight.Base.BrokerAccount account)
        {
            // UIIsEnabled(true) turns everything on, so the grey-out has to run again afterwards
            // to re-lock simulated logins. Error numbers 2 to 4 start the password-change flow
            // before the trader is disposed on a pool thread.
            UIIsEnabled(true);
            HandleMoniLoginWindowGrayUI();
            txtLoginMessage.Text = loginResult.ErrorMsg;

            if (loginResult.ErrorNo >= 2 && loginResult.ErrorNo <= 4)
            {
                ModifyPassword(loginResult, account);
            }
            await Task.Run(delegate
            {
                AppService.GetService<ITradeLoginService>().DisposeTrader(account);
            });
        }

        /// <summary>
        /// 修改密码
        /// </summary>
        /// <param name="loginResult"></param>
        /// <param name="account"></param>
        private void ModifyPassword(ResultInfo loginResult, Flight.Base.BrokerAccount account)
        {
            // The login window is collapsed while the dialogs run and shown again afterwards.
            // Error 3 asks for a fund password and error 2 for a trade password. Error 4 asks for
            // the trade password, then the fund password only if that dialog returned true.
            this.txtLoginMessage.Text = "";
            this.Visibility = Visibility.Collapsed;
            if (loginResult.ErrorNo == 3)
            {
                //未设置资金密码
                this.ShowModifyFundPasswordWindow(account);
            }
            else if (loginResult.ErrorNo == 2)
            {
                //未设置交易密码
                this.ShowModifyPasswordWindow(account);
            }
            else
            {
                //两者都未设置
                bool? isOK = this.ShowModifyPasswordWindow(account);
                if (isOK == true)
                {
                    this.ShowModifyFundPasswordWindow(account);
                }
            }
            this.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Results for another account are ignored, while a null Data is processed. A negative
        /// ErrorNo is treated as a contract-init failure. Otherwise the progress text is set
        /// through the dispatcher, since the event may arrive off the UI thread.
        /// </summary>
        private void Login_Inited(ResultInfo<BrokerAccount> result)
        {
            if (result.Data != null && result.Data != _account)
            {
                return;
            }

            if (result.ErrorNo < 0)
            {
                InitContractInfosFaild();
                return;
            }

            this.Dispatcher.InvokeAsync(() => txtLoginMessage.Text = "正在初始化条件单...");
        }

        /// <summary>
        /// Reference comparison ensures only the attempt started by this window is finished here.
        /// </summary>
        private void Login_LoginSucceed(BrokerAccount account)
        {
            if (account != this._account)
            {
                return;
            }

            // Account switching saves history, sets the main account, marks success and closes
            // before trying the linked stock account login. It skips contract loading and the
            // agreement check.
            if (_startType == StartType.AccountSwitch)
            {
                this.Dispatcher.InvokeAsync(() =>
                {
                    SaveConfig(txtCompany.Text, txtAccount.Text.Trim().ToString());
                    AppService.GetService<IStockOptionTradeCallerManagerService>().SetMainAccount(account, false);
                    this.IsLogined = true;
                    this.Close();
                    LoginStock();
                });
            }
            else
            {
                // The returned task is discarded; LoginSucceed deals with its own follow-up work.
                _ = this.LoginSucceed(account);
            }
        }

        /// <summary>
        /// IsAccoutLogging stays true for the whole attempt and is reset in finally. Auto-login
        /// happens only when the main account has a bound stock account with a stored password and
        /// AutoLoginStock is on. An error is shown as a global tip.
        /// </summary>
        private async Task LoginStock()
        {
            StockOptionAccountManager.IsAccoutLogging = true;
            try
            {
                var settingInfo = StockOptionAccountManager.GetStockOptionBindAccount(AppService
                    .GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount().AccountID);
                if (settingInfo != null &&
                    !string.IsNullOrEmpty(settingInfo.Password) &&
                    StockOptionSettingManager.StockOptionConfig.StockSettingConfig.AutoLoginStock)
                {
                    var account = settingInfo.StockAccount;
                    var pasasword = settingInfo.Password;

                    var company = CompanyCollection.Companies.Find(x => x.CompanyID == settingInfo.CompanyID);
                    var counter =
                        company?.CounterList.Find(x => x.CounterID == settingInfo.CounterID);
                    // The bound company and counter must still exist in CompanyCollection and the
                    // stock account must be non-empty; otherwise nothing is tried.
                    if (!string.IsNullOrEmpty(account) && company != null && counter != null)
                    {
                        await TestSpeed(counter);
                        var stockAccount = new BrokerAccount
                        {
                            CompanyID = settingInfo.CompanyID,
                            CounterID = counter.CounterID,
                            AccountID = account,
                            Password = pasasword
                        };
                        var result =
                            await AppService.GetService<ITradeLoginService>()
                                .BeginLoginWithRetry(stockAccount, UseTraderMember.Stock, true, false);
                        if (result.IsError == true)
                        {
                            MessageTipWindowShow.GlobalTipShow(result.ErrorMsg,
                                TipIconKeys.Fail);
                            return;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                APMLogger.AddTradeExceptionAndLocal(e, "LoginWindow.LoginStock", e.ToString() ?? "");
            }
            finally
            {
                StockOptionAccountManager.IsAccoutLogging = false;
            }
        }

        /// <summary>
        /// The stock login is queued on the dispatcher and not awaited, so it runs alongside the
        /// contract-info request. Only after contract info returns does the UI thread check the
        /// agreement, set the Balance state, open the main window and close.
        /// </summary>
        private async Task LoginSucceed(Flight.Base.BrokerAccount account)
        {
            ProcessContractCode();
            AppService.GetService<IStockOptionTradeCallerManagerService>().SetMainAccount(account, false);
            this.Dispatcher.InvokeAsync(async delegate ()
            {
                await LoginStock();
            });
            

            await AppService.GetService<ITradeCallerService>().GetContractInfo(new GetContractArg { BrokerAccount = account });
            this.Dispatcher.InvokeAsync(() =>
            {
                // Declining the agreement returns without closing or setting IsLogined.
                // CheckRiskDocument has already called StockOptionCloseAll by then.
                if (!CheckRiskDocument())
                {
                    return;
                }

                StockOptionUserManager.Current.CurrentFlightState = FlightState.Balance;

                OpenTradeMainWindow();
                // Set after the main window opens and before Close, so LoginWindow_Closed neither
                // resets the state nor disposes this trader.
                this.IsLogined = true;
                this.Close();
            });
        }

        /// <summary>
        /// Runs on the dispatcher because Login_Inited may be raised off the UI thread. Shows the
        /// failure, re-enables the inputs and reports it with the user ID and gateway IP.
        /// </summary>
        private void InitContractInfosFaild()
        {
            this.Dispatcher.InvokeAsync(() =>
            {
                txtLoginMessage.Text = "初始化合约失败!请检查网络后重试";
                this.UIIsEnabled(true);
                APMTradeLogin.TradeLoginFailed(NewProtocol.CurrentToken.Info.UserID, "InitContractInfosFaild", string.Empty, "初始化合约失败", currentCompany, currentCounter, CurrentApiInfo.TradeIP);
            });
        }

        /// <summary>
        /// 合约处理
        /// </summary>
        private async Task ProcessContractCode()
        {
            // Any code lacking an InstrumentId is rebuilt from its DisplayCode. This covers the
            // main code when it is not marked bad and each trend code, and the current code is
            // always rebuilt. Product settings follow the main code only if it now has an
            // instrument ID. Nothing inside awaits, so it completes before returning.
            var mainCode = StockOptionUserManager.Current.MainCode;
            if (!mainCode.IsBad && string.IsNullOrEmpty(mainCode.InstrumentId))
            {
                mainCode = new Code_F(mainCode.DisplayCode);
                MainCodeArgs args = new MainCodeArgs()
                {
                    newCode = mainCode
                };
                StockOptionUserManager.Current.SetApplicationCode(args);

            }
            for (int i = 0; i < StockOptionUserManager.Current.MainTrendCodeList.Count; i++)
            {
                if (string.IsNullOrEmpty(StockOptionUserManager.Current.MainTrendCodeList[i].InstrumentId))
                {
                    StockOptionUserManager.Current.MainTrendCodeList[i] =
                        new Code_F(StockOptionUserManager.Current.MainTrendCodeList[i].DisplayCode);
                }
            }

            StockOptionUserManager.Current.PrivotecCurrentCode =
                new Code_F(StockOptionUserManager.Current.PrivotecCurrentCode.DisplayCode);

            if (!string.IsNullOrEmpty(mainCode.InstrumentId))
            {
                ConfigureKeys.SetBasicSettingssProduct(mainCode.ProductClass);
            }
        }

        /// <summary>
        /// 检查风险揭示文件
        /// </summary>
        /// <returns></returns>
        private bool CheckRiskDocument()
        {
            // Once signed, the agreement is skipped. Otherwise this window is collapsed while the
            // agreement dialog runs; any result other than true closes all stock option windows
            // and returns false.
            if (UserAgreementWindow.HasSigned())
            {
                return true;
            }

            this.Visibility = Visibility.Collapsed;
            var agreementWindow = new UserAgreementWindow();
            agreementWindow.ContentRendered += OnWindowContentRendered;
            var ret = agreementWindow.ShowDialog();
            if (ret != true)
            {
                AppManager.GetInstance().StockOptionCloseAll();
                return false;
            }
            return true;
        }

        #endregion

        #region 换肤

        /// <summary>
        /// Theme changes only need the shadow colour refreshed, because the other elements use
        /// brush keys.
        /// </summary>
        public void HandleThemeColorChanged()
        {
            RefreashUI();
        }

        private void RefreashUI()
        {
            drop.Color = Theme.SolidColorBrushes[BrushKeys.Drop].Color;
        }


        #endregion

        /// <summary>
        /// 测试交易网速
        /// </summary>
        /// <param name="counter"></param>
        private async Task<ApiInfo> TestSpeed(Counter counter)
        {
            // The progress text is queued to the UI thread. The test itself runs on the thread
            // pool, and the gateway ApiTestSpeed picks is returned.
            ApiTestSpeed apiTest = new ApiTestSpeed(counter);
            this.Dispatcher.InvokeAsync(() =>
                txtLoginMessage.Text = "正在为您选择最优服务器...");
            return await Task.Run(() => apiTest.StartAsync());
        }

        #region 修改密码
        /// <summary>
        /// Returns false for a null account or when the prompt is not OK. Otherwise it hosts the
        /// password widget, set for the trade password, in a modal window owned by this one. The
        /// dialog result tells ModifyPassword whether to continue with the fund password.
        /// </summary>
        private bool? ShowModifyPasswordWindow(Flight.Base.BrokerAccount adapter)
        {
            if (adapter == null)
            {
                return false;
            }

            var ret = DialogWindowShow.OnlyLeftButtonShow("新用户首次登录需要修改交易密码", null, null, "提示");
            if (ret != StandardDialogResult.OK)
            {
                return false;
            }

            var win = new TradeWindow(false)
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Height = 226,
                Width = 356
            };
            var winContent = new MotifyPwdDetailWidget(win, adapter)
            {
                VerticalAlignment = VerticalAlignment.Stretch,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                IsTradePassword = true,
            };
            win.Content = winContent;

            win.Owner = this;
            win.Loaded += new RoutedEventHandler(TradeWindowTipLoaded);
            win.Closed += new EventHandler(WindowTipClosed);
            return win.ShowDialog();

        }

        /// <summary>
        /// Sets the title and hides the maximise and minimise buttons only when the window has a
        /// caption bar. It then detaches itself, so it runs only on the first load.
        /// </summary>
        private void TradeWindowTipLoaded(object obj, EventArgs e)
        {
            var win = obj as TradeWindow;

            if (win.CaptionBar != null)
            {
                win.SetTitleContent("交易密码修改");
                win.Title = "交易密码修改";
                win.MaximizeButton.Visibility = Visibility.Collapsed;
                win.MinimizeButton.Visibility = Visibility.Collapsed;
            }
            win.Loaded -= new RoutedEventHandler(TradeWindowTipLoaded);
        }
        #region 资金密码修改
        /// <summary>
        /// Fund-password counterpart of ShowModifyPasswordWindow: the widget gets IsTradePassword
        /// false, and FundWindowTipLoaded sets the title.
        /// </summary>
        private bool? ShowModifyFundPasswordWindow(Flight.Base.BrokerAccount adapter)
        {
            var ret = DialogWindowShow.OnlyLeftButtonShow("新用户首次登录需要修改资金密码", null, null, "提示");
            var win = new TradeWindow(false)
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Height = 226,
                Width = 356
            };

            var winContent = new MotifyPwdDetailWidget(win, adapter)
            {
                VerticalAlignment = VerticalAlignment.Stretch,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                IsTradePassword = false,
            };
            win.Content = winContent;

            win.Owner = this;
            win.Loaded += new RoutedEventHandler(FundWindowTipLoaded);
            win.Closed += new EventHandler(WindowTipClosed);
            return win.ShowDialog();

        }

        private void FundWindowTipLoaded(object obj, EventArgs e)
        {
            var win = obj as TradeWindow;

            if (win.CaptionBar != null)
            {
                win.SetTitleContent("资金密码修改");
                win.Title = "资金密码修改";
                win.MaximizeButton.Visibility = Visibility.Collapsed;
                win.MinimizeButton.Visibility = Visibility.Collapsed;
            }
            win.Loaded -= new RoutedEventHandler(FundWindowTipLoaded);
        }

        /// <summary>
        /// Shared by both password windows. When a caption bar exists, it clears the window's
        /// content on close so the widget is released.
        /// </summary>
        private void WindowTipClosed(object obj, EventArgs e)
        {
            var win = obj as TradeWindow;

            if (win.CaptionBar != null)
            {
                win.Content = null;
            }
            win.Loaded -= new RoutedEventHandler(WindowTipClosed);
        }

        #endregion
        #endregion
    }
}
