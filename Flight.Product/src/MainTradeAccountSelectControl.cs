/*
 * Shows the main trade account for futures, stock options or both, and lets the user switch it or
 * exit it. On Loaded it builds a login-status light and a combo-style button, and the button opens
 * a MainTradeAccountSelectContentMenu whose picks arrive in AccountMenuItemClick. A switch closes
 * most child trade windows and is broadcast through a static event to every subscribed instance,
 * so each one whose ContolTradeType fits updates its button. It then sets the main account on the
 * futures or stock-option caller service. Dispose must be called to leave that static event.
 */
using Flight.Base;
using Flight.BusinessModule;
using Flight.Sdk;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.UI.StandardWindows;
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Jalsavan.Sdk;

namespace Flight.Product
{
    public class MainTradeAccountSelectControl : ContentControl, IDisposable
    {
        /// <summary>
        /// Chooses which caller service the control follows, with Future as the default. A
        /// constructor runs before any object initializer, so the constructors only ever see this
        /// default.
        /// </summary>
        public static readonly DependencyProperty ContolTradeTypeProperty = DependencyProperty.Register("ContolTradeType", typeof(ContolTradeType), typeof(MainTradeAccountSelectControl), new PropertyMetadata(ContolTradeType.Future));

        /// <summary>
        /// 控件类型
        /// </summary>
        public ContolTradeType ContolTradeType
        {
            get { return (ContolTradeType)GetValue(ContolTradeTypeProperty); }
            set { SetValue(ContolTradeTypeProperty, value); }
        }

        /// <summary>
        /// Set by the constructors, by InitControl, by SetAccount and by each broadcast of a
        /// fitting account. When the type is neither Future nor StockOption, it also steers which
        /// service GetCurrentMainBrokerAccount asks.
        /// </summary>
        public BrokerAccount SelectedAccount { get; private set; }

        /// <summary>
        /// Passed to the menu each time it is filled, and its enum description goes into the report
        /// sent after each switch.
        /// </summary>
        public MainTradeOriSourceType MainTradeOriSourceType { get; set; }

        public MainTradeAccountSelectControl(MainTradeOriSourceType mainTradeOriSourceType)
        {
            MainTradeOriSourceType = mainTradeOriSourceType;
            Loaded += MainTradeAccountSelectControl_Loaded;
            ChangeAccount += MainTradeAccountSelectControl_ChangeAccount;
            // ContolTradeType still holds its default Future here, so the futures service is
            // asked. InitControl asks again after Loaded, when the property has its final value.
            SelectedAccount = GetCurrentMainBrokerAccount();
        }
    
        private void MainTradeAccountSelectControl_Loaded(object sender, RoutedEventArgs e)
        {
            InitControl();
        }
        /// <summary>
        /// Leaves MainTradeOriSourceType at its enum default.
        /// </summary>
        public MainTradeAccountSelectControl()
        {
            Loaded += MainTradeAccountSelectControl_Loaded;
            ChangeAccount += MainTradeAccountSelectControl_ChangeAccount;
            SelectedAccount = GetCurrentMainBrokerAccount();
        }


        /// <summary>
        /// Asks the service that matches ContolTradeType for its main account. For Both with no
        /// SelectedAccount, it prefers the futures main account and falls back to the stock-option
        /// one. Once an account is selected, the kind of that account picks the service. Example:
        /// type Both with a selected stock-option account returns the stock-option service's main
        /// account, even when a futures main account exists.
        /// </summary>
        BrokerAccount GetCurrentMainBrokerAccount()
        {
            if (ContolTradeType == ContolTradeType.StockOption)
            {
                return AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount();
            }
            if (ContolTradeType == ContolTradeType.Future)
            {
                return AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount();
            }
            if (SelectedAccount == null)
            {
                //基金账户由于无法知道场内期权还是期货，所有统一保存的props文件中有账户也代表了账户存在
                if (AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount() != null)
                {
                    return AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount();
                }
                return AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount();
            }
            if (CompanyCollection.IsStockOptionAccount(SelectedAccount))
            {
                return AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount();
            }

            return AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount();
        }


        /// <summary>
        /// Refuses to exit while a grid strategy runs on the current main account, and shows a
        /// dialog naming that strategy type. Otherwise it removes the caller of the current
        /// account. It then switches to the first history account that still has a caller, or, if
        /// none has one, tells the module to empty its main window.
        /// </summary>
        public void ExitCurrentAccount()
        {
            var strategyInfos = AppService.GetService<IGridStrategyManageService>().GetStrategyInfos();
            foreach (var item in strategyInfos)
            {
                // Only the first matching strategy is reported, and the method returns before
                // anything is removed.
                if (item != null && item.BrokerAccount == this.GetCurrentMainBrokerAccount())
                {
                    DialogWindowViewModel viewModel = new DialogWindowViewModel()
                    {
                        Title = "提示",
                        ContentText = item.StrategyType.GetDescription() + "运行中，请结束运行后再退出账号",
                        RightButtonText = "",
                    };
                    DialogWindow dialogWindow = new DialogWindow(DialogWindowType.Confirm, viewModel);
                    dialogWindow.ShowDialog();
                    return;
                }
            }
            if (this.SelectedAccount == null)
            {
                return;
            }
            //退出之后删除该账户，重新选下一个账户
            if (CompanyCollection.IsStockOptionAccount(this.SelectedAccount))
            {
                AppService.GetService<IStockOptionTradeCallerManagerService>().RemoveTradeCaller(GetCurrentMainBrokerAccount(), UseTraderMember.StockOption, false);
            }
            else if (CompanyCollection.IsFutureAccount(this.SelectedAccount))
            {
                // An account that is neither a stock-option nor a futures account has no caller
                // removed, but the search for a next account still runs.
                AppService.GetService<ITradeCallerManagerService>().RemoveTradeCaller(GetCurrentMainBrokerAccount(), UseTraderMember.Trade, false);
            }



            // History entries are tried in their stored order. The first one that still has a
            // caller of the matching kind becomes the new account through AccountMenuItemClick
            // with isNewLogin false.
            foreach (var item in TradeAccountSelectManager.HistroyLoginConfig.SettingAccounts)
            {
                BrokerAccount subAccount = new BrokerAccount()
                {
                    AccountID = item.Account,
                    CompanyID = item.CompanyID,
                    CounterID = item.CounterID,
                };
                if (TradeHelper.IsXJYXone(item.Account, item.CounterID))
                {
                    // Left-pads the ID with zeros to 12 characters, so 12345 becomes 000000012345.
                    // IDs of 12 or more characters stay unchanged.
                    subAccount.AccountID = subAccount.AccountID.PadLeft(12, '0');
                }

                if (ContolTradeType == ContolTradeType.StockOption)
                {
                    //账号存在
                    if (AppService.GetService<IStockOptionTradeCallerManagerService>().ExistTradeCallers(subAccount, UseTraderMember.StockOption))
                    {
                        AccountMenuItemClick(subAccount, false);
                        return;
                    }
                }
                else if (ContolTradeType == ContolTradeType.Future)
                {
                    //账号存在
                    if (AppService.GetService<ITradeCallerManagerService>().ExistTradeCallers(subAccount, UseTraderMember.Trade))
                    {
                        AccountMenuItemClick(subAccount, false);
                        return;
                    }
                }
                else if (ContolTradeType == ContolTradeType.Both)
                {
                    // Both tries the futures caller before the stock-option caller for the same
                    // entry.
                    if (AppService.GetService<ITradeCallerManagerService>().ExistTradeCallers(subAccount, UseTraderMember.Trade))
                    {
                        AccountMenuItemClick(subAccount, false);
                        return;
                    }
                    if (AppService.GetService<IStockOptionTradeCallerManagerService>().ExistTradeCallers(subAccount, UseTraderMember.StockOption))
                    {
                        AccountMenuItemClick(subAccount, false);
                        return;
                    }
                }
            }

            // Reached only when no history account was switched to. Both sends neither message.
            if (ContolTradeType == ContolTradeType.Future)
            {
                AppService.GetService<IFutureOrderHelperService>().SendPrivotecMsgAsync(MsgType.TradeModuleMsgId, ((int)PrivotecMessageType.EmptyMainWindow).ToString());
            }
            if (ContolTradeType == ContolTradeType.StockOption)
            {
                AppService.GetService<IFutureOrderHelperService>().SendPrivotecMsgAsync(MsgType.StockOptionModuleMsgId, ((int)PrivotecMessageType.EmptyStockOptionMainTradeMainWindow).ToString());
            }
        }


       
        /// <summary>
        /// Needs InitControl to have run first, since it writes to _btnAccount and
        /// _loginStatusControl. Unlike a menu pick, it changes only this instance: nothing is
        /// broadcast and no service main account is set.
        /// </summary>
        public void SetAccount(BrokerAccount brokerAccount)
        {
            SelectedAccount = brokerAccount;
            _btnAccount.Content = _btnAccount.ToolTip = AppService.GetService<ITradeAccountService>().GetAccountName(SelectedAccount);
            _loginStatusControl.MuiltTradeLoginStatus = AppService.GetService<ITradeAccountService>().GetLoginStatus(SelectedAccount, UseTraderMember.MainTrade) ? LoginStatus.Connected : LoginStatus.None;
        }


        /// <summary>
        /// Trade window types that CloseAllChildrenWindows leaves open. Matching uses the exact
        /// runtime type, so a subclass of a listed type is still closed unless it is listed itself.
        /// </summary>
        private static List<Type> _noNeedCloseTradeWindowtypes = new List<Type>() { typeof(TradeWindow), typeof(TradeMainWindow), typeof(MouseOrderWindow),
        typeof(KeyBoardOrderWindow),typeof(ConditionLineSetWindow),typeof(OpenTwoSideWindow),typeof(OrderBoxWindow),typeof(CreateRepositionWindow)
            ,typeof(DiyArbitrageTradeWindow) ,typeof(StockOptionTradeMainWindow) };


        /// <summary>
        /// Static, so a switch made in one instance reaches every instance that subscribed in a
        /// constructor. Each instance stays referenced by this event until Dispose removes its
        /// handler.
        /// </summary>
        private static event Action<BrokerAccount> ChangeAccount;
        private MainTradeAccountSelectContentMenu _accountMenu;
        private TradeLoginStatusControl _loginStatusControl;
        private Button _btnAccount;
        void MainTradeAccountSelectControl_ChangeAccount(BrokerAccount brokerAccount)
        {
            // An instance takes the new account only if its type fits: Both takes any account,
            // StockOption takes only stock-option accounts, and Future takes every other account.
            // The button is updated only once it exists; an instance that is not loaded yet reads
            // the account again in InitControl.
            if (this.ContolTradeType == ContolTradeType.Both
                || (CompanyCollection.IsStockOptionAccount(brokerAccount) && ContolTradeType == ContolTradeType.StockOption)
                || (!CompanyCollection.IsStockOptionAccount(brokerAccount) && ContolTradeType == ContolTradeType.Future))
            {
                this.SelectedAccount = brokerAccount;
                if (_btnAccount != null)
                    _btnAccount.Content = _btnAccount.ToolTip = AppService.GetService<ITradeAccountService>().GetAccountName(this.SelectedAccount);
            }
        }

        /// <summary>
        /// Runs on every Loaded, and WPF can raise Loaded more than once for the same control. Each
        /// run rebuilds the panel and menu and reads the account again.
        /// </summary>
        void InitControl()
        {
            IsTabStop = false;
            var Style = System.Windows.Application.Current.Resources["CustomComboBox"] as Style;

            // Makes the CustomComboBox style the implicit Button style inside this control, so the
            // account button looks like a combo box. The check keeps a repeated Loaded from adding
            // the same key twice.
            if (Resources[typeof(Button)] == null)
                Resources.Add(typeof(Button), Style);

            // LastChildFill is off, so the button keeps its own width instead of filling the rest
            // of the row.
            var dockPanel = new DockPanel()
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                LastChildFill = false
            };



            _accountMenu = new MainTradeAccountSelectContentMenu() { ContolTradeType = this.ContolTradeType };
            _accountMenu.AccountMenuItemClick += AccountMenuItemClick;
            // The menu opens directly below this control.
            _accountMenu.PlacementTarget = this;
            _accountMenu.Placement = PlacementMode.Bottom;

            _loginStatusControl = new TradeLoginStatusControl()
            {
                Margin = new Thickness(0, 0, 5, 0),
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center
            };
            _btnAccount = new Button() { IsTabStop = false };
            _btnAccount.Click += _btnAccount_Click;
            dockPanel.AddChildFLight(_loginStatusControl, Dock.Left);
            dockPanel.AddChildFLight(_btnAccount, Dock.Left);
            this.Content = dockPanel;

            // Reads the account again now that ContolTradeType has its final value. Its name
            // becomes the button content and tooltip, and the light shows connected if the service
            // reports a main-trade login.
            this.SelectedAccount = GetCurrentMainBrokerAccount();
            _btnAccount.Content = _btnAccount.ToolTip = AppService.GetService<ITradeAccountService>().GetAccountName(GetCurrentMainBrokerAccount());
            _loginStatusControl.MuiltTradeLoginStatus = AppService.GetService<ITradeAccountService>().GetLoginStatus(GetCurrentMainBrokerAccount(), UseTraderMember.MainTrade) ? LoginStatus.Connected : LoginStatus.None;
        }

        private void _btnAccount_Click(object sender, RoutedEventArgs e)
        {
            // The menu is refilled on each click, so it reflects the current selection, source
            // type and control type.
            _accountMenu.InitAccountMenu(this.SelectedAccount, MainTradeOriSourceType, ContolTradeType);
            _accountMenu.IsOpen = true;
        }
        


        /// <summary>
        /// Handles both a menu pick and the automatic switch from ExitCurrentAccount. The broadcast
        /// comes before the main-account check, so for type Both, SelectedAccount already holds the
        /// new account and GetCurrentMainBrokerAccount asks the service of its kind. SetMainAccount
        /// runs only when that service's main account is missing or differs, and its second
        /// argument is the inverse of isNewLogin.
        /// </summary>
        private void AccountMenuItemClick(BrokerAccount brokerAccount, bool isNewLogin)
        {
            if (CompanyCollection.IsStockOptionAccount(brokerAccount))
            {
                CloseAllChildrenWindows();
                ChangeAccount?.Invoke(brokerAccount);
                if (GetCurrentMainBrokerAccount() == null || GetCurrentMainBrokerAccount() != brokerAccount)
                {
                    AppService.GetService<IStockOptionTradeCallerManagerService>().SetMainAccount(brokerAccount, !isNewLogin);
                }
            }
            else
            {
                CloseAllChildrenWindows();
                ChangeAccount?.Invoke(brokerAccount);

                //非切换账户时判断是否是主账户由我们操作，用于后续判断是否由trader稳定和spi启动
                if (GetCurrentMainBrokerAccount() == null || GetCurrentMainBrokerAccount() != brokerAccount)
                {
                    AppService.GetService<ITradeCallerManagerService>().SetMainAccount(brokerAccount, !isNewLogin);
                }
            }
            // Reports the switch through CbasCenter, with the source type's description among the
            // strings passed.
            CbasCenter.SendCbas(12289,FKeyInput.Enter,FMouseInput.Normal,new string[] { "期货交易", MainTradeOriSourceType.GetEnumDescription(), "切换账号" });
        }


        private void CloseAllChildrenWindows()
        {
            // FindAll returns a new list, so closing windows cannot disturb this loop. Windows
            // close from the last in ListWindows to the first, and nothing happens when
            // ListWindows is null.
            var list = WindowsControlCenter.instance.ListWindows?.FindAll(o => o is TradeWindow && !_noNeedCloseTradeWindowtypes.Contains(o.GetType()));
            list?.Reverse();
            list?.ForEach(x =>
            {
                x?.Close();
            });

        }
        public void Dispose()
        {
            // Without this removal, the static event keeps calling this instance after disposal
            // and keeps it reachable.
            ChangeAccount -= MainTradeAccountSelectControl_ChangeAccount;
            // _accountMenu exists only after Loaded, so a control that was never loaded has no
            // menu to dispose.
            this._accountMenu?.Dispose();
        }
    }
}
