/*
 * Provides a dialog for logging into a stock spot account alongside the stock option session.
 * InitControl builds the form and prefills broker, account and password from the history record
 * bound to the current main stock-option account. The login button validates the inputs, builds
 * _brokerAccount and starts a login through the trade login service. When Login_LoginSucceed
 * receives that same account, it saves the pairing of option and stock accounts to history and
 * closes the dialog with OK. The password is kept in that record only when the auto-login setting
 * is on.
 */
using Flight;
using Flight.Base;
using Flight.Sdk;
using Flight.Sdk.Business;
using Privotec.Api.Quotes;
using Privotec.CompositeControl;
using Privotec.CompositeControl.Trade;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.UI.StandardWindows;
using Privotec.Util;
using Jalsavan.Sdk;
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Flight.Product
{
    class StockLoginWindow:DialogWindow
    {
        /// <summary>
        /// _company and _counter are read from the selector on each login click; _brokerAccount is
        /// the account built by the latest click and is what Login_LoginSucceed matches against.
        /// </summary>
        ICompany _company;
        Counter _counter;
        BrokerAccount _brokerAccount;
        CompanySelectControl _companySelect;
        StackPanel _spNotice;
        public WaterMarkTextBox _waterMarkTextBoxAccout;
        WaterMarkPassword _waterMarkPassword;
        CheckBox _checkBox;
        PrivotecIcon iconNotice;
        /// <summary>
        /// Takes height before width, the reverse of the usual order.
        /// </summary>
        public void SetWindowSize(double height,double width)
        {
            this.Width = width;
            this.Height = height;
        }
        /// <summary>
        /// _spNotice is created in InitControl, so this must run after it. Collapsed hides the
        /// remember-password checkbox and its notice icon and also frees their row in the layout.
        /// </summary>
        public void ShowTips(bool IsShow)
        {
            _spNotice.Visibility = IsShow ? Visibility.Visible : Visibility.Collapsed;   
        }
        /// <summary>
        /// Handles a successful login notification. Results for any account other than
        /// _brokerAccount are ignored, so other logins finishing at the same time don't close this
        /// dialog.
        /// </summary>
        private void Login_LoginSucceed(BrokerAccount account)
        {
            if (account != _brokerAccount)
            {
                return;
            }
            // The work is queued onto the dialog's UI thread because it sets DialogResult and
            // closes the window.
            this.Dispatcher.BeginInvoke(() =>
            {
                // Pairs the current main stock-option account (null when there is none) with the
                // stock account just logged in, so a later InitControl can prefill the form for
                // that option account.
                StockOptionBindAccount bindAccount = new StockOptionBindAccount()
                {
                    StockOptionAccount = AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount()?.AccountID,
                    StockAccount = _brokerAccount.AccountID,
                    CompanyID = _brokerAccount.CompanyID,
                    CounterID = _brokerAccount.CounterID,
                    Password = string.Empty
                };

                // The password is saved only when auto login is enabled; otherwise the record
                // keeps the empty string.
                if (StockOptionSettingManager.StockOptionConfig.StockSettingConfig.AutoLoginStock)
                {
                    bindAccount.Password = _brokerAccount.Password;
                }

                //存储历史账户
                StockOptionAccountManager.AddOrUpdateHistoryConfig(bindAccount);
                this.DialogResult = StandardDialogResult.OK;
                this.Close();
            });
        }
        /// <summary>
        /// Runs the login for the left (login) button. The button is disabled at the start to block
        /// a second submission and re-enabled on every failing path, so after a successful call it
        /// stays disabled while waiting for Login_LoginSucceed.
        /// </summary>
        async void StockLoginWindow_OnLeftButtonClick()
        {
            try
            {
                this.BtnLeft.IsEnabled = false;
                // The account is trimmed but the password is taken as typed, so spaces in the
                // password are kept.
                var accountid = _waterMarkTextBoxAccout.Text.Trim();
                var password = _waterMarkPassword.Password;
                _company = _companySelect.CurrentCompany;
                _counter = _companySelect.CurrentCounter;
                // Checks run in the order broker, account, password; the first missing value shows
                // its tip (select broker, enter trading account, enter trading password) and
                // stops.
                if (_company == null || _counter == null)
                {
                    this.BtnLeft.IsEnabled = true;
                    MessageTipWindowShow.GlobalTipShow("请选择期商信息", TipIconKeys.Fail, null, 3);
                    return;
                }
                if (string.IsNullOrEmpty(accountid))
                {
                    this.BtnLeft.IsEnabled = true;
                    MessageTipWindowShow.GlobalTipShow("请输入交易账号", TipIconKeys.Fail, null, 3);
                    return;
                }
                if (string.IsNullOrEmpty(password))
                {
                    this.BtnLeft.IsEnabled = true;
                    MessageTipWindowShow.GlobalTipShow("请输入交易密码", TipIconKeys.Fail, null, 3);
                    return;
                }
                // Stored in the field rather than a local so the login success handler can
                // recognise this account.
                _brokerAccount = new BrokerAccount()
                {
                    CompanyID = _company.CompanyID,
                    CounterID = _counter.CounterID,
                    AccountID = accountid,
                    Password = password
                };
                // Awaiting the login keeps the UI thread free; an error result shows the service's
                // message and allows another try.
                var info = await AppService.GetService<ITradeLoginService>().BeginLoginWithRetry(_brokerAccount, UseTraderMember.FullBroker, true, false);
                if (info.IsError)
                {
                    this.BtnLeft.IsEnabled = true;
                    MessageTipWindowShow.GlobalTipShow(info.ErrorMsg, TipIconKeys.Fail, null, 3);
                    return;
                }
                // The checkbox choice is persisted only after the login call returns without
                // error, so a failed attempt leaves the remember-password setting unchanged.
                AppService.ConfigAccessor.SetProperty<StockOptionConfig, bool>(s => s.StockSettingConfig.AutoLoginStock, _checkBox.IsChecked.Value);
            }
            catch (Exception ex)
            {
                // Any exception is logged and the button re-enabled, so the dialog stays usable.
                this.BtnLeft.IsEnabled =true;
                APMLogger.AddTradeExceptionAndLocal(ex, "StockLoginWindow_OnLeftButtonClick");
            }
        }
        /// <summary>
        /// Builds the form and sets it as the dialog content. The history record looked up for the
        /// main stock-option account supplies the broker, counter, account and password shown at
        /// start.
        /// </summary>
        private void InitControl()
        {
            // 规避期权登录多账户在证券下之前交易要重复输入密码问题
            var bindAccount = StockOptionAccountManager.GetStockOptionBindAccount(AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount()?.AccountID);
            #region stackpanels
            StackPanel mainpanel = new StackPanel() { Orientation = Orientation.Vertical };

            StackPanel panelCompany = new StackPanel() { Orientation = Orientation.Horizontal };
            panelCompany.Margin = new Thickness(0,0,0,0);
            panelCompany.Height = 30;

            panelCompany.Children.Add(new TextBlock()
            {
                Text = "期商",
                Margin = new Thickness(0, 0, 12, 0),
                VerticalAlignment=VerticalAlignment.Center
            }.SetForegroundKey(BrushKeys.C2));
            // Without a record the selector starts with an empty company ID and counter 0.
            if (bindAccount != null)
            {
                _companySelect = new CompanySelectControl(bindAccount.CompanyID, bindAccount.CounterID) {Width = 208,Height=30 };
            }
            else
            {
                _companySelect = new CompanySelectControl("", 0) {Width = 208,Height = 30 };
            }
            panelCompany.Children.Add(_companySelect);


            _waterMarkTextBoxAccout.BorderThickness = new Thickness(1);


            // The selector and account box share the L2 border brush; the account and password
            // boxes switch to L4 while the mouse is over them, through the handlers below.
            _companySelect.SetButtonBorderThickness(new Thickness(0));
            _companySelect.BorderThickness = new Thickness(1);
            _companySelect.SetBorderBrushKey(BrushKeys.L2);
            _waterMarkTextBoxAccout.SetBorderBrushKey(BrushKeys.L2);
            _waterMarkTextBoxAccout.TxtMain.SetForegroundKey(BrushKeys.C2);
            _waterMarkTextBoxAccout.MouseEnter += _waterMarkTextBoxAccout_MouseEnter;
            _waterMarkTextBoxAccout.MouseLeave += _waterMarkTextBoxAccout_MouseLeave;
            _waterMarkPassword.SetBorderBrushKey(BrushKeys.L2);
            _waterMarkPassword.tb_main.SetBorderBrushKey(BrushKeys.L2);
            _waterMarkPassword.tb_main.SetBackgroundKey(BrushKeys.Transparent);
            // With no record these get null, leaving the fields empty.
            _waterMarkPassword.Password = bindAccount?.Password;
            _waterMarkPassword.MouseEnter += _waterMarkPassword_MouseEnter;
            _waterMarkPassword.MouseLeave += _waterMarkPassword_MouseLeave;
            StackPanel panelAccout = new StackPanel() { Orientation = Orientation.Horizontal };
            panelAccout.Margin = new Thickness(0, 16, 0, 0);
            panelAccout.Height = 30;
            panelAccout.Children.Add(new TextBlock()
            {
                Text = "账号",
                Margin = new Thickness(0, 0, 12, 0),
                VerticalAlignment = VerticalAlignment.Center
            }.SetForegroundKey(BrushKeys.C2));
            panelAccout.Children.Add(_waterMarkTextBoxAccout);
            _waterMarkTextBoxAccout.Text = bindAccount?.StockAccount;


            StackPanel panelPassword = new StackPanel() { Orientation = Orientation.Horizontal };
            panelPassword.Margin = new Thickness(0, 16, 0, 0);
            panelPassword.Height = 30;
            panelPassword.Children.Add(new TextBlock()
            {
                Text = "密码",
                Margin = new Thickness(0, 0, 12, 0),
                VerticalAlignment = VerticalAlignment.Center
            }.SetForegroundKey(BrushKeys.C2));
            panelPassword.Children.Add(_waterMarkPassword);
            _waterMarkPassword.tb_main.Height = 30;






            // Notice row: remember-password checkbox, then the info icon; ShowTips toggles this
            // whole row.
            _spNotice = new StackPanel() { Orientation = Orientation.Horizontal };
            _spNotice.Margin = new Thickness(0, 16, 0, 0);
            _spNotice.Height = 30;
            _spNotice.Children.Add(_checkBox);
            // The checkbox shows the stored auto-login setting, the same value that decides
            // whether Login_LoginSucceed keeps the password.
            _checkBox.IsChecked = StockOptionSettingManager.StockOptionConfig.StockSettingConfig.AutoLoginStock;

            _spNotice.Children.Add(iconNotice);

            // The tooltip says that ticking remember-password means agreeing to store the account
            // and password locally for later logins and identification.
            TextBlock tb = new TextBlock()
            {
                Text = "勾选“记住密码”表示同意相关账号密码\n存储在本地，并用于后续登录和身份识别\n远航交易终端将确保不泄露该信息。",
                TextWrapping = TextWrapping.Wrap,
                Margin = new Thickness(10, 10, 10, 10)
            };
            iconNotice.ToolTip = tb;

            // A zero delay and an Int32.MaxValue duration make the notice appear at once and stay
            // while the pointer rests on the icon.
            ToolTipService.SetShowDuration(iconNotice, Int32.MaxValue);
            ToolTipService.SetInitialShowDelay(iconNotice, 0);
            #endregion
            // Rows stack top to bottom as broker, account, password, notice, each 30 high with 16
            // above all but the first.
            mainpanel.Children.Add(panelCompany);

            mainpanel.Children.Add(panelAccout);
            mainpanel.Children.Add(panelPassword);
            mainpanel.Children.Add(_spNotice);
            this.DiyContentControl.Content = mainpanel;


            // The left button is Login and the right one is Cancel.
            this.Title = "登录证券现货账号";
            this.LeftButtonText = "登录";
            this.RightButtonText = "取消";

        }

        /// <summary>
        /// These four handlers give hover feedback: an L4 border while the pointer is over a box,
        /// and back to L2 on leave.
        /// </summary>
        private void _waterMarkPassword_MouseLeave(object sender, MouseEventArgs e)
        {
            _waterMarkPassword.SetBorderBrushKey(BrushKeys.L2);
        }

        private void _waterMarkPassword_MouseEnter(object sender, MouseEventArgs e)
        {
            _waterMarkPassword.SetBorderBrushKey(BrushKeys.L4);

        }

        private void _waterMarkTextBoxAccout_MouseLeave(object sender, MouseEventArgs e)
        {
            _waterMarkTextBoxAccout.SetBorderBrushKey(BrushKeys.L2);
        }

        private void _waterMarkTextBoxAccout_MouseEnter(object sender, MouseEventArgs e)
        {
            _waterMarkTextBoxAccout.SetBorderBrushKey(BrushKeys.L4);
        }
    }
}
