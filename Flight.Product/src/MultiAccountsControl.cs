/*
 * A WPF selector control that lets the user pick either one trade group or one broker account,
 * shows the pick on a combo-styled button, and shows a login status indicator plus the group's
 * order-strategy label. The constructor builds the visual tree, hooks the context menu and several
 * trade service events, then chooses an initial selection through InitAccountsView. Service
 * callbacks are marshalled onto the dispatcher before they read or change SelectedGroup and
 * SelectedAccount. Every path that sets one of these to a value clears the other. ReStartLogin
 * drives re-login through a TradeLoginManager whose events update the indicator and the menu.
 * Dispose must be called to remove the service and static event handlers.
 */
using Flight.API;
using Flight.Base;
using Flight.Product.MultiTrade;
using Flight.Quote;
using Flight.Sdk;
using Flight.Sdk.Business;
using Privotec.Interface;
using Privotec.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Jalsavan.Sdk;
using Privotec.UI.Controls;
using Privotec.UI;
using System.Windows.Input;

namespace Flight.Product
{
    /// <summary>
    /// 单账户组件
    /// </summary>
    public class MultiAccountsControl : ContentControl, IDisposable
    {
        /// <summary>
        /// True from the moment ReStartLogin starts a login until DealLoginCallBack runs, or until
        /// LoginAccounts returns false. While it is set, OnAccountBtnClick opens the menu without
        /// rebuilding it, and Login_LoginSucceed skips its status refresh.
        /// </summary>
        bool _isLogging = false;
        /// <summary>
        /// Shows the selected group or account name. Its tooltip holds the strategy name when a
        /// group is selected, or the account name otherwise.
        /// </summary>
        Button _btnGroupOrAccount;
        MultiTradeContextMenu _accountMenu;
        TradeLoginStatusControl _loginStatusControl;
        /// <summary>
        /// Frames _txtTradeGroupStrategy. It is made visible only when a group is selected, and is
        /// hidden or collapsed for single accounts.
        /// </summary>
        Border _borderTradeGroupStrategy;
        TextBlock _txtTradeGroupStrategy;
        MultiLoginFailedControl _mulitLoginFailedControl;
        MulitLoggingControl _mulitLoggingControl;
        /// <summary>
        /// Both popups are anchored under _loginStatusControl and opened from its MouseEnter,
        /// depending on the current status.
        /// </summary>
        Popup _loginFailedPop;
        Popup _loggingPop;
        /// <summary>
        /// 当前选中账户组
        /// </summary>
        public TradeGroup SelectedGroup { get; private set; }

        /// <summary>
        /// 当前选中账户
        /// </summary>
        public BrokerAccount SelectedAccount { get; private set; }

        /// <summary>
        /// The manager created by the latest ReStartLogin call; Dispose disposes it.
        /// </summary>
        TradeLoginManager _loginTradeHelper;

        /// <summary>
        /// 当选中账户组或账户组内账户改变时出发
        /// </summary>
        public event Action<MultiAccountsControl> SelectorChanged;
        /// <summary>
        /// Static, so it is shared by every instance: a group check change in one control's menu
        /// reaches all live controls. Its handler keeps each instance reachable until Dispose
        /// removes it.
        /// </summary>
        private static event Action<string> GroupChanged;

        static MultiAccountsControl()
        {
        }

        /// <summary>
        /// The setup order matters: the status control is created before the popups that use it as
        /// PlacementTarget, and both popups exist before any handler can call CloseAllPop.
        /// </summary>
        public MultiAccountsControl()
        {
            this.IsTabStop = false;
            // Registers the CustomComboBox style as the implicit Button style inside this control,
            // so _btnGroupOrAccount looks like a combo box.
            var customComboBox = Application.Current.Resources["CustomComboBox"] as System.Windows.Style;
            Resources.Add(typeof(Button), customComboBox);

            DockPanel dockPanel = new DockPanel();
            dockPanel.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            dockPanel.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            // All three children dock left, so with LastChildFill off the strategy border keeps
            // its natural width instead of stretching.
            dockPanel.LastChildFill = false;
            this._accountMenu = new MultiTradeContextMenu();
            this._accountMenu.PlacementTarget = this;
            this._accountMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            this._loginStatusControl = new TradeLoginStatusControl()
            {
                Margin = new Thickness(0, 0, 5, 0),
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center
            };
            this._txtTradeGroupStrategy = new TextBlock()
            {
                Margin = new Thickness(3, 0, 3, 0),
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left
            };
            this._borderTradeGroupStrategy = new Border()
            {
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(3, 3, 3, 3),
                Margin = new Thickness(3, 0, 0, 0),
            };
            BorderExtension.SetBorderBrushKey(this._borderTradeGroupStrategy, BrushKeys.L2);
            this._borderTradeGroupStrategy.Child = _txtTradeGroupStrategy;
            TextBlockExtension.SetFontSizeKey(_txtTradeGroupStrategy, FontKeys.Small);
            TextBlockExtension.SetForegroundKey(_txtTradeGroupStrategy, BrushKeys.C2);
            this._btnGroupOrAccount = new Button()
            {
                IsTabStop = false,
            };

            // Hovering the indicator opens the failed-login or logging popup; for any other status
            // it does nothing.
            this._loginStatusControl.MouseEnter += _loginStatusControl_MouseEnter;

            dockPanel.AddChildFLight(this._loginStatusControl, Dock.Left);
            dockPanel.AddChildFLight(this._btnGroupOrAccount, Dock.Left);
            dockPanel.AddChildFLight(this._borderTradeGroupStrategy, Dock.Left);
            this._btnGroupOrAccount.Click += OnAccountBtnClick;
            CreateLoginPopup();
            CreateLoginingPopup();
            Content = dockPanel;
            _accountMenu.AddNewAccount += AddNewAccount;
            _accountMenu.AccountMenuItemClick += AccountMenuItemClick;
            _accountMenu.GroupMenuItemClick += GroupMenuItemClick;
            _accountMenu.GroupChanged += GroupCheckChanged;
            // These service subscriptions and the static GroupChanged one are all undone in
            // Dispose(bool).
            ServiceUtility.TradeCallerManagerService.TraderChanged += Trader_TradeCallerChanged;
            ServiceUtility.TradeAccountService.AccountGroupChanged += TradeAccountManager_AccountGroupChanged;
            ServiceUtility.TradeGroupService.RemoveTradeGroupEvent += TradeGroupManager_RemoveTradeGroupEvent;
            ServiceUtility.TradeGroupService.UpdateGroupStrategyEvent += TradeGroupManager_UpdateGroupStrategyEvent;
            MultiAccountsControl.GroupChanged += MultiAccountsControl_GroupAccountsChanged;
            ServiceUtility.TradeAccountService.AccountChanged += AccountChanged;

            // Picks the first selection, then sets the indicator for it; the second call matters
            // when InitAccountsView kept or cleared the selection without refreshing it.
            this.InitAccountsView();
            this.RefreshLoginStatusControl();
        }


        /// <summary>
        /// Copies the new OrderStrategy into the held SelectedGroup object and refreshes the label
        /// and tooltip, but only for the selected group. The inner null check guards the case where
        /// a null tradeGroup compares equal to a null GroupID.
        /// </summary>
        private void TradeGroupManager_UpdateGroupStrategyEvent(TradeGroup tradeGroup)
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                if (this.SelectedGroup != null && this.SelectedGroup.GroupID == tradeGroup?.GroupID)
                {
                    if (tradeGroup != null)
                    {
                        this.SelectedGroup.OrderStrategy = tradeGroup.OrderStrategy;
                        this._txtTradeGroupStrategy.Text = tradeGroup.OrderStrategy.GetEnumAttributes<OrderStrategyAttribute>().Name;
                        this._btnGroupOrAccount.ToolTip = tradeGroup.OrderStrategy.GetEnumAttributes<OrderStrategyAttribute>().Name;
                    }
                }
            });
        }
        /// <summary>
        /// When the selected group is deleted, the selection is cleared and InitAccountsView picks
        /// a replacement: the main account, the first group or the first account.
        /// </summary>
        private void TradeGroupManager_RemoveTradeGroupEvent(TradeGroup tradeGroup)
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                if (this.SelectedGroup != null && this.SelectedGroup.GroupID == tradeGroup?.GroupID)
                {
                    this.SelectedGroup = null;
                    this.InitAccountsView();
                }
            });
        }

        /// <summary>
        /// Only an Invalidate of the selected account matters here. The button text is re-read from
        /// the service, and nothing changes if the service no longer knows the account.
        /// </summary>
        private void AccountChanged(TradeAccount tradeAccount, MutliTradeAccountOperate mutliTradeAccountOperateEnum)
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                if (mutliTradeAccountOperateEnum == MutliTradeAccountOperate.Invalidate && tradeAccount != null && tradeAccount.BrokerAccount == this.SelectedAccount)
                {
                    var account = ServiceUtility.TradeAccountService.GetAccount(tradeAccount.BrokerAccount);
                    if (account == null)
                        return;
                    this._btnGroupOrAccount.Content = ServiceUtility.TradeAccountService.GetAccountName(tradeAccount.BrokerAccount);
                }
            });
        }

        /// <summary>
        /// Relays the menu's check change to the static event, so every instance, including this
        /// one, refreshes its group label.
        /// </summary>
        void GroupCheckChanged(string groupID)
        {
            GroupChanged?.Invoke(groupID);
        }
        private void _loginStatusControl_MouseEnter(object sender, MouseEventArgs e)
        {
            if (this._loginStatusControl.MuiltTradeLoginStatus == LoginStatus.sessionfailed)
            {
                this._loginFailedPop.IsOpen = true;
            }
            else if (this._loginStatusControl.MuiltTradeLoginStatus == LoginStatus.logging_1)
            {
                this._loggingPop.IsOpen = true;
            }
        }

        /// <summary>
        /// Builds the failed-login popup. Its content raises ReStartLogin, and StaysOpen false
        /// closes it on any click outside.
        /// </summary>
        private void CreateLoginPopup()
        {
            this._mulitLoginFailedControl = new MultiLoginFailedControl();
            _mulitLoginFailedControl.HorizontalAlignment = HorizontalAlignment.Left;
            _mulitLoginFailedControl.VerticalAlignment = VerticalAlignment.Center;
            _mulitLoginFailedControl.ReStartLogin += ReStartLogin;
            this._loginFailedPop = new Popup()
            {
                AllowsTransparency = true,
                PopupAnimation = PopupAnimation.Slide,
                Placement = PlacementMode.Bottom,
                StaysOpen = false,
                HorizontalOffset = -23
            };
            var popup = PopUpTipslHelper.GetTipPopupChildTop(this._mulitLoginFailedControl, 144,20);
            this._loginFailedPop.Child = popup;
            this._loginFailedPop.PlacementTarget = _loginStatusControl;
        }

        /// <summary>
        /// Runs when an account moves between groups. If the selected group is the source or the
        /// target, the indicator and the label are refreshed and listeners are told. For example,
        /// when an account leaves the selected group "A", the label may gain or lose the partial
        /// suffix depending on IsAllAccountsChecked. Otherwise, if the moved account is the
        /// selected one and the service no longer returns it, the selection is cleared and rebuilt.
        /// </summary>
        private void TradeAccountManager_AccountGroupChanged(BrokerAccount brokerAccount, string newGroupID, string oldGroupID)
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                if (this.SelectedGroup != null && (this.SelectedGroup.GroupID == newGroupID || this.SelectedGroup.GroupID == oldGroupID))
                {
                    RefreshLoginStatusControl();
                    RefreshGroupContent();
                    SelectorChanged?.Invoke(this);
                    return;
                }
                if (this.SelectedAccount != null && this.SelectedAccount == brokerAccount)
                {
                    var newAccount = ServiceUtility.TradeAccountService.GetAccount(brokerAccount);
                    if (newAccount == null)
                    {
                        this.SelectedAccount = null;
                        this.InitAccountsView();
                        return;
                    }
                }
            });
        }
        /// <summary>
        /// Same layout as the failed-login popup, but its content has no restart hook.
        /// </summary>
        private void CreateLoginingPopup()
        {
            _mulitLoggingControl = new MulitLoggingControl();
            _mulitLoggingControl.HorizontalAlignment = HorizontalAlignment.Left;
            _mulitLoggingControl.VerticalAlignment = VerticalAlignment.Center;
            this._loggingPop = new Popup()
            {
                AllowsTransparency = true,
                PopupAnimation = PopupAnimation.Slide,
                Placement = PlacementMode.Bottom,
                StaysOpen = false,
                HorizontalOffset = -23
            };
            var popup = PopUpTipslHelper.GetTipPopupChildTop(_mulitLoggingControl, 144,20);
            this._loggingPop.Child = popup;
            this._loggingPop.PlacementTarget = _loginStatusControl;
        }

        void CloseAllPop()
        {
            this._loginFailedPop.IsOpen = false;
            this._loggingPop.IsOpen = false;
        }
        /// <summary>
        /// Collects the accounts to log in: every account the service returns for the selected
        /// group, or just the selected account. A group that yields no accounts marks the indicator
        /// as failed and stops without a login. With nothing selected, the list stays empty and is
        /// still passed to LoginAccounts.
        /// </summary>
        async void ReStartLogin()
        {
            CloseAllPop();
            List<BrokerAccount> accounts = new List<BrokerAccount>();
            if (this.SelectedGroup != null)
            {
                var logAccounts = ServiceUtility.TradeAccountService.GetAccounts(this.SelectedGroup.GroupID, null, true);
                if (logAccounts == null || logAccounts.Count == 0)
                {
                    this._loginStatusControl.MuiltTradeLoginStatus = LoginStatus.sessionfailed;
                    return;
                }
                accounts = logAccounts.Select(o => o.BrokerAccount).ToList();
            }
            else if (this.SelectedAccount != null)
            {
                accounts.Add(this.SelectedAccount);
            }
            _isLogging = true;
            // A new manager is made on each call, and its handlers are hooked before LoginAccounts
            // so that the first LoggingIn event is caught.
            _loginTradeHelper = new TradeLoginManager();
            _loginTradeHelper.LoggingIn += LoginTradeHelper_LoggingIn;
            _loginTradeHelper.AccountLoginFailed += LoginTradeHelper_AccountLoginFailed;
            _loginTradeHelper.LoginComplete += LoginTradeHelper_LoginComplete;
            // A false result resets the flag and re-enables the button here. Otherwise that reset
            // is left to the LoginComplete handler and DealLoginCallBack.
            if (!await _loginTradeHelper.LoginAccounts(accounts, false, true))
            {
                this._isLogging = false;
                this._btnGroupOrAccount.IsEnabled = true;
            }
        }



        /// <summary>
        /// On completion the button is re-enabled and DealLoginCallBack queues a second dispatcher
        /// operation for the indicator. The failure window opens only when some accounts failed.
        /// </summary>
        private void LoginTradeHelper_LoginComplete(Dictionary<BrokerAccount, string> failedLoginAccounts)
        {
            base.Dispatcher.BeginInvoke(new Action(() =>
            {
                this._btnGroupOrAccount.IsEnabled = true;
                this.DealLoginCallBack();
                OpenFailedAccountWindow(failedLoginAccounts);
            }));
        }

        private void LoginTradeHelper_AccountLoginFailed(BrokerAccount account, string errorMessage)
        {
            base.Dispatcher.BeginInvoke(new Action(() =>
            {
                this._accountMenu.UpdateAccountLoginStatus(account, LoginStatus.sessionfailed);
            }));
        }

        /// <summary>
        /// The button stays disabled while accounts log in. Setting logging_1 makes a hover open
        /// the logging popup.
        /// </summary>
        private void LoginTradeHelper_LoggingIn(BrokerAccount account)
        {
            base.Dispatcher.BeginInvoke(new Action(() =>
            {
                this._btnGroupOrAccount.IsEnabled = false;
                this._loginStatusControl.MuiltTradeLoginStatus = LoginStatus.logging_1;
                this._accountMenu.UpdateAccountLoginStatus(account, LoginStatus.logging_1);
            }));
        }


        /// <summary>
        /// Called from Trader_TradeCallerChanged, with connected meaning a trade caller was added.
        /// On connect, the call is ignored when the service does not know the account or when it
        /// falls outside the current selection (a different single account, or an account of
        /// another group). Otherwise the indicator is refreshed, unless ReStartLogin is still
        /// running. On disconnect, only the selected single account is handled: it is dropped if
        /// the service no longer knows it, and the indicator is then refreshed.
        /// </summary>
        private void Login_LoginSucceed(BrokerAccount account, bool connected)
        {
            if (connected == true)
            {
                TradeAccount tAccount = null;
                tAccount = ServiceUtility.TradeAccountService.GetAccount(account);
                if (tAccount == null)
                    return;
                if (this.SelectedAccount != null && this.SelectedAccount != account)
                    return;
                if (this.SelectedGroup != null && this.SelectedGroup.GroupID != tAccount.GroupID)
                    return;
                if (_isLogging == false)
                    DealLoginCallBack();
                return;
            }
            else
            {
                if (this.SelectedAccount == account)
                {
                    var newAccount = ServiceUtility.TradeAccountService.GetAccount(account);
                    if (newAccount == null)
                    {
                        this.SelectedAccount = null;
                        this.InitAccountsView();
                    }
                    RefreshLoginStatusControl();
                }
            }
        }
        /// <summary>
        /// Queued on the dispatcher. It ends the logging state, closes the popups and sets the
        /// indicator. For a group it uses the group login status; for an account it checks whether
        /// a DealCenter trade caller exists. With nothing selected, the indicator is left as it
        /// was.
        /// </summary>
        private void DealLoginCallBack()
        {
            base.Dispatcher.BeginInvoke(new Action(() =>
            {
                this._isLogging = false;
                CloseAllPop();
                if (this.SelectedGroup != null)
                {
                    if (ServiceUtility.TradeGroupService.GetLoginStatus(this.SelectedGroup.GroupID) == true)
                        this._loginStatusControl.MuiltTradeLoginStatus = LoginStatus.logined;
                    else
                        this._loginStatusControl.MuiltTradeLoginStatus = LoginStatus.sessionfailed;
                }
                else if (this.SelectedAccount != null)
                {
                    var isLogin = ServiceUtility.TradeCallerManagerService.ExistTradeCallers(this.SelectedAccount, UseTraderMember.DealCenter);
                    this._loginStatusControl.MuiltTradeLoginStatus = isLogin == true ? LoginStatus.logined : LoginStatus.sessionfailed;
                }
            }));
        }

        /// <summary>
        /// 打开登录失败窗口
        /// </summary>
        private void OpenFailedAccountWindow(Dictionary<BrokerAccount, string> failedLoginAccounts)
        {
            if (failedLoginAccounts.Count > 0)
            {
                MultiLoginFailedWindow failedWindow = new MultiLoginFailedWindow(failedLoginAccounts, false);
                failedWindow.Show();
            }
        }


        /// <summary>
        /// 检查全部账户是否登录成功
        /// </summary>
        private void RefreshLoginStatusControl(bool isConnect = false)
        {
            if (isConnect)
            {
                this._loginStatusControl.MuiltTradeLoginStatus = LoginStatus.logging_1;
                return;
            }
            if (this.SelectedGroup != null)
            {
                if (ServiceUtility.TradeGroupService.GetLoginStatus(this.SelectedGroup.GroupID) == true)
                    this._loginStatusControl.MuiltTradeLoginStatus = LoginStatus.logined;
                else
                    this._loginStatusControl.MuiltTradeLoginStatus = LoginStatus.sessionfailed;
            }
            else if (this.SelectedAccount != null)
            {
                var isLogin = ServiceUtility.TradeAccountService.GetLoginStatus(this.SelectedAccount, UseTraderMember.DealCenter);
                this._loginStatusControl.MuiltTradeLoginStatus = isLogin == true ? LoginStatus.logined : LoginStatus.sessionfailed;
            }
        }

        /// <summary>
        /// InitAccountsView returns true only after it has picked a new selection and raised
        /// SelectorChanged, so nothing more is needed then. For example, when the last trade caller
        /// is removed, InitAccount clears the selection and returns false. GetSelectedAccounts then
        /// returns an empty list, so no event is raised, and Login_LoginSucceed finds no matching
        /// account.
        /// </summary>
        public void Trader_TradeCallerChanged(BrokerAccount account, bool isAdd)
        {
            Dispatcher.InvokeAsync(() =>
            {
                if (InitAccountsView())
                {
                    return;
                }
                if (!isAdd && GetSelectedAccounts().Contains(account))
                {
                    SelectorChanged?.Invoke(this);
                }
                Login_LoginSucceed(account, isAdd);
            });
        }

        /// <summary>
        /// The label is refreshed for whichever group is selected, but SelectorChanged fires only
        /// when the changed group is the selected one.
        /// </summary>
        private void MultiAccountsControl_GroupAccountsChanged(string groupID)
        {
            this.RefreshGroupContent();
            if (this.SelectedGroup != null && this.SelectedGroup.GroupID == groupID)
                SelectorChanged?.Invoke(this);
        }
        /// <summary>
        /// Appends the partial suffix when some accounts in the selected group are unchecked; for
        /// example, group "G" shows as "G( 部分 )". With no group selected, it does nothing.
        /// </summary>
        void RefreshGroupContent()
        {
            if (this.SelectedGroup != null)
            {               
                if (!ServiceUtility.TradeGroupService.IsAllAccountsChecked(this.SelectedGroup.GroupID))
                {
                    this._btnGroupOrAccount.Content = this.SelectedGroup.GroupName + "( 部分 )";
                }
                else
                {
                    this._btnGroupOrAccount.Content = this.SelectedGroup.GroupName;
                }
            }
        }
        /// <summary>
        /// Returns a new list on each call: the accounts the service returns for the selected
        /// group, a one-item list for a single account, or an empty list when nothing is selected.
        /// </summary>
        public List<BrokerAccount> GetSelectedAccounts()
        {
            if (this.SelectedGroup != null)
            {
                return ServiceUtility.TradeAccountService.GetAccounts(this.SelectedGroup, true, true).Select(x => x.BrokerAccount).ToList();
            }
            else if (this.SelectedAccount != null)
            {
                return new List<BrokerAccount>() { this.SelectedAccount };
            }
            return new List<BrokerAccount>();
        }

        /// <summary>
        /// The first selected account, or null when nothing is selected.
        /// </summary>
        public BrokerAccount GetSelectedAccount()
        {
            var accounts = this.GetSelectedAccounts();
            if (accounts.Count == 0)
                return null;
            return accounts.FirstOrDefault();
        }
        /// <summary>
        /// While a login runs, the menu opens with its current items so the live status marks are
        /// kept. Otherwise it is rebuilt for the group, or for the account, which may be null.
        /// </summary>
        private void OnAccountBtnClick(object sender, RoutedEventArgs e)
        {
            CloseAllPop();
            if (!this._isLogging)
            {
                if (this.SelectedGroup != null)
                {
                    _accountMenu.InitAccountMenu(this.SelectedGroup);
                }
                else
                {
                    _accountMenu.InitAccountMenu(this.SelectedAccount);
                }
            }
            _accountMenu.IsOpen = true;
        }
        /// <summary>
        /// A non-null group that differs from the current one wins, and is ignored if GetGroups
        /// does not list it. If the group is null or already selected, the account branch runs
        /// instead. For example, passing the current group with an account switches to that
        /// account. An account is accepted if the account service knows it or it is among the main
        /// broker accounts. SelectorChanged fires only on an actual change, but the indicator is
        /// always refreshed.
        /// </summary>
        public void SetSelectGroupOrAccount(TradeGroup tradeGroup, BrokerAccount brokerAccount)
        {
            if (tradeGroup != null && tradeGroup.GroupID != this.SelectedGroup?.GroupID)
            {
                if (ServiceUtility.TradeGroupService.GetGroups()?.Find(o => o.GroupID == tradeGroup.GroupID) == null)
                    return;
                if (!ServiceUtility.TradeGroupService.IsAllAccountsChecked(tradeGroup.GroupID))
                {
                    this._btnGroupOrAccount.Content = tradeGroup.GroupName + "( 部分 )";
                }
                else
                {
                    this._btnGroupOrAccount.Content = tradeGroup.GroupName;
                }
                this.SelectedGroup = tradeGroup;
                this.SelectedAccount = null;
                this._borderTradeGroupStrategy.Visibility = Visibility.Visible;
                this._txtTradeGroupStrategy.Text = this.SelectedGroup.OrderStrategy.GetEnumAttributes<OrderStrategyAttribute>().Name;
                this._btnGroupOrAccount.ToolTip = this.SelectedGroup.OrderStrategy.GetEnumAttributes<OrderStrategyAttribute>().Name;
                SelectorChanged?.Invoke(this);
            }
            else
            {
                if (brokerAccount != null && brokerAccount != this.SelectedAccount)
                {
                    var account = ServiceUtility.TradeAccountService.GetAccount(brokerAccount);
                    var mainBrokerAccounts = ServiceUtility.TradeCallerManagerService.GetMainBrokerAccounts();
                    if (account == null)
                    {
                        if(mainBrokerAccounts?.Find(o => o == brokerAccount) == null)
                            return;
                    }
                    // The chained assignment gives the tooltip and the content the same account
                    // name.
                    this._btnGroupOrAccount.ToolTip = this._btnGroupOrAccount.Content = ServiceUtility.TradeAccountService.GetAccountName(brokerAccount); 
                    this.SelectedGroup = null;
                    this.SelectedAccount = brokerAccount;
                    // Hidden keeps the border's layout space, while the menu and init paths use
                    // Collapsed and free it.
                    this._borderTradeGroupStrategy.Visibility = Visibility.Hidden;

                    SelectorChanged?.Invoke(this);
                }
            }

            this.RefreshLoginStatusControl();
        }

        /// <summary>
        /// 是否显示交易组策略文案
        /// </summary>
        /// <param name="isShow"></param>
        public void IsShowTradeGroupStrategyText(bool isShow)
        {
            this._borderTradeGroupStrategy.Visibility = isShow ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// The login verification gate must pass, or the click is dropped. The label comes from the
        /// menu item header, so sender must be a MulitTradeLoginMenuItem. If its Tag is not a
        /// TradeGroup, only the label changes.
        /// </summary>
        private void GroupMenuItemClick(object sender, RoutedEventArgs e)
        {
            if (!TradeLockHelper.FirstLoginVerification())
            {
                return;
            }
            CbasCenter.SendCbas(4368, FKeyInput.NULL, FMouseInput.NULL, new string[] { "自定义交易组件", "账户组切换", "交易组" });

            this._btnGroupOrAccount.Content = (sender as MulitTradeLoginMenuItem).TradeLoginHeader.ToString();
            var group = (sender as MulitTradeLoginMenuItem).Tag as TradeGroup;
            if (group != null)
            {
                this.SelectedGroup = group;
                this._borderTradeGroupStrategy.Visibility = Visibility.Visible;
                this._txtTradeGroupStrategy.Text = this.SelectedGroup.OrderStrategy.GetEnumAttributes<OrderStrategyAttribute>().Name;
                this._btnGroupOrAccount.ToolTip = this.SelectedGroup.OrderStrategy.GetEnumAttributes<OrderStrategyAttribute>().Name;
                this.SelectedAccount = null;
                this.RefreshLoginStatusControl();
                // A group that is not logged in starts a login at once. ReStartLogin is async
                // void, so SelectorChanged below fires while that login may still be running.
                if (_loginStatusControl.MuiltTradeLoginStatus == LoginStatus.sessionfailed)
                {
                    this.ReStartLogin();
                }
                SelectorChanged?.Invoke(this);
            }
        }

        /// <summary>
        /// The strategy border is collapsed before any check, so it stays collapsed even when
        /// verification later aborts the switch. The main broker account needs no verification. For
        /// other accounts, verification runs only when no DealCenter trade caller exists yet,
        /// because of the short-circuit. Both branches then select the account, start a login if it
        /// shows sessionfailed, and notify listeners.
        /// </summary>
        private void AccountMenuItemClick(object sender, RoutedEventArgs e)
        {
            CbasCenter.SendCbas(4361, FKeyInput.NULL, FMouseInput.NULL, new string[] { "自定义交易组件", "账户组切换", "账户" });

            var brokerAccount = (sender as MenuItem).Tag as BrokerAccount;
            this._borderTradeGroupStrategy.Visibility = Visibility.Collapsed;

            if (ServiceUtility.TradeCallerManagerService.GetMainBrokerAccount() == brokerAccount)
            {
                // The main account's label comes from the menu item's TradeLoginHeader, while
                // other accounts use the plain Header.
                this._btnGroupOrAccount.Content = this._btnGroupOrAccount.ToolTip = ((sender as MulitTradeLoginMenuItem).TradeLoginHeader).ToString();
                if (brokerAccount != null)
                {
                    this.SelectedGroup = null;
                    this.SelectedAccount = brokerAccount;
                    this.RefreshLoginStatusControl();
                    if (_loginStatusControl.MuiltTradeLoginStatus == LoginStatus.sessionfailed)
                    {
                        this.ReStartLogin();
                    }
                    SelectorChanged?.Invoke(this);
                }
            }
            else
            {
                if (!ServiceUtility.TradeCallerManagerService.ExistTradeCallers(brokerAccount, UseTraderMember.DealCenter) && !TradeLockHelper.FirstLoginVerification())
                {
                    return;
                }

                this._btnGroupOrAccount.Content = this._btnGroupOrAccount.ToolTip = ((sender as MenuItem).Header).ToString();
                if (brokerAccount != null)
                {
                    this.SelectedGroup = null;
                    this.SelectedAccount = brokerAccount;
                    this._borderTradeGroupStrategy.Visibility = Visibility.Collapsed;
                    this.RefreshLoginStatusControl();
                    if (_loginStatusControl.MuiltTradeLoginStatus == LoginStatus.sessionfailed)
                    {
                        this.ReStartLogin();
                    }
                    SelectorChanged?.Invoke(this);
                }
            }
        }

        /// <summary>
        /// Selects the account just added from the menu and refreshes its status. Unlike a menu
        /// pick, it never starts a login, and a null account is ignored.
        /// </summary>
        private void AddNewAccount(TradeAccount tradeAccount)
        {
            if (tradeAccount == null)
                return;
            this._btnGroupOrAccount.Content = ServiceUtility.TradeAccountService.GetAccountName(tradeAccount.BrokerAccount);
            this.SelectedGroup = null;
            this.SelectedAccount = tradeAccount.BrokerAccount;
            this.RefreshLoginStatusControl();
            SelectorChanged?.Invoke(this);
        }

        /// <summary>
        /// Returns true only when a new selection was made and SelectorChanged was raised.
        /// </summary>
        public bool InitAccountsView()
        {
            return InitAccount();
        }

        /// <summary>
        /// Handles four cases in order. With no trade callers, it clears everything, shows the
        /// not-logged-in text and returns false. With no sub accounts and no groups, it falls back
        /// to the main broker account, unless that is already selected or the current account still
        /// has a DealCenter caller. With nothing selected, it takes the first group, else the first
        /// account. Otherwise it keeps the current selection and returns false.
        /// </summary>
        private bool InitAccount()
        {
            if (ServiceUtility.TradeCallerManagerService.GetTradeCallersCount() == 0)
            {
                this.SelectedGroup = null;
                this.SelectedAccount = null;
                this._loginStatusControl.MuiltTradeLoginStatus = LoginStatus.sessionfailed;
                this._btnGroupOrAccount.Content = "未登录";
                this._borderTradeGroupStrategy.Visibility = Visibility.Collapsed;
                return false;
            }

            // True when there is no current account, or when that account has lost its DealCenter
            // trade caller, which allows the fallback to the main account.
            bool canLoadMainAccount = this.SelectedAccount == null || !ServiceUtility.TradeCallerManagerService.ExistTradeCallers(this.SelectedAccount, UseTraderMember.DealCenter);
            // If GetGroups returns null, the lifted comparison null == 0 is false, so the
            // main-account fallback is skipped.
            if (ServiceUtility.TradeAccountService.GetAccounts("", null, true).Count == 0
                            && ServiceUtility.TradeGroupService.GetGroups()?.Count == 0
                             && ServiceUtility.TradeCallerManagerService.GetMainBrokerAccount() != this.SelectedAccount
                             && canLoadMainAccount)
            {
                this._btnGroupOrAccount.Content = ServiceUtility.TradeAccountService.GetAccountName(ServiceUtility.TradeCallerManagerService.GetMainBrokerAccount());
                this.SelectedGroup = null;
                this.SelectedAccount = ServiceUtility.TradeCallerManagerService.GetMainBrokerAccount();
                this.RefreshLoginStatusControl();
                this._borderTradeGroupStrategy.Visibility = Visibility.Hidden;
                SelectorChanged?.Invoke(this);
                return true;
            }
            if (this.SelectedGroup == null && this.SelectedAccount == null)
            {
                var group = ServiceUtility.TradeGroupService.GetGroups()?.FirstOrDefault();
                if (group != null)
                {
                    this.SetSelectGroupOrAccount(ServiceUtility.TradeGroupService.GetGroups()?.FirstOrDefault(), null);
                    return true;
                }
                var tAccount = ServiceUtility.TradeAccountService.GetAccounts("", null, true).FirstOrDefault();
                if (tAccount != null)
                {
                    this.SetSelectGroupOrAccount(null, tAccount.BrokerAccount);
                    return true;
                }
            }
            return false;
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposing flag is not consulted; the handlers are removed on every call.
        /// TradeCallerManagerService is used without a null check, unlike the two other services.
        /// Removing the static GroupChanged handler is what lets this instance be collected.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            ServiceUtility.TradeCallerManagerService.TraderChanged -= Trader_TradeCallerChanged;
            if (ServiceUtility.TradeAccountService != null)
                ServiceUtility.TradeAccountService.AccountGroupChanged -= TradeAccountManager_AccountGroupChanged;

            if (ServiceUtility.TradeGroupService != null)
                ServiceUtility.TradeGroupService.RemoveTradeGroupEvent -= TradeGroupManager_RemoveTradeGroupEvent;
            MultiAccountsControl.GroupChanged -= MultiAccountsControl_GroupAccountsChanged;
            if (ServiceUtility.TradeAccountService != null)
                ServiceUtility.TradeAccountService.AccountChanged -= AccountChanged;
            if (ServiceUtility.TradeGroupService != null)
                ServiceUtility.TradeGroupService.UpdateGroupStrategyEvent -= TradeGroupManager_UpdateGroupStrategyEvent;
            _loginTradeHelper?.Dispose();
        }
    }
}
