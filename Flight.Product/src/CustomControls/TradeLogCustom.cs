/*
 * Shows a trade-log query control beneath a multi-account selector. The log control is added when
 * a trade caller exists at construction or on a later login, and it is removed and disposed on
 * logout. Account selection changes are forwarded to it. The menu is rebuilt on every read and
 * offers clearing the log only while a trade caller exists.
 */
using Flight.Product.Controls;
using Flight.Sdk;
using Flight.Sdk.Business;
using Privotec.Interface;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Jalsavan.Sdk;

namespace Flight.Product.CustomControls
{
    public class TradeLogCustom : TradeCustomControl, IDiyMenuItemSettable
    {        
        private TradeLogControl _qryControl;        
        public List<DiyMenuItem> MenuItems
        {
            get
            {
                InitMenuItems();
                return _menuItems;
            }

            set { }
        }
        private List<DiyMenuItem> _menuItems = new List<DiyMenuItem>();
        private Grid mainGrid = new Grid();        
        public TradeLogCustom()
        {
            _accountControl = new MultiAccountsControl()
            {
                Height = 40,
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(8, 0, 0, 0)
            };
            // The selector and the log control share mainGrid. The selector is top-aligned, and
            // the log control is pushed down by its top margin.
            mainGrid.Children.Add(_accountControl);

            _accountControl.SelectorChanged += AccountControl_SelectorChanged;
            if (AppService.GetService<ITradeCallerManagerService>().GetTradeCallersCount() > 0)
            {
                AddQryControl();
            }

            Child = SetLockAndUnloginMantle(mainGrid);
        }

        private void AccountControl_SelectorChanged(MultiAccountsControl accountControl)
        {
            // The null-conditional covers the period before login, when no log control exists yet.
            _qryControl?.ChangeAccount(accountControl.GetSelectedAccounts());
        }        
        private void AddQryControl()
        {
            // The initial accounts come from the selector's current selection.
            _qryControl = new TradeLogControl(_accountControl.GetSelectedAccounts(), false)
            {
                Margin = new Thickness(0, 30, 0, 0),
                VerticalAlignment = VerticalAlignment.Stretch,
            };
            mainGrid.Children.Add(_qryControl);
        }

        public override void Dispose()
        {
            base.Dispose();
            _qryControl?.Dispose();
        }
        public override void RefreshUI(bool traderLogined)
        {
            // Both guards check _qryControl, so at most one log control exists and repeated
            // refreshes in the same state do nothing.
            if (traderLogined && _qryControl == null)
            {
                AddQryControl();                
            }
            else if (!traderLogined && _qryControl != null)
            {
                mainGrid.Children.Remove(_qryControl);
                _qryControl?.Dispose();
                _qryControl = null;                
            }
        }

        void InitMenuItems()
        {
            _menuItems.Clear();
            // With no trade caller the menu stays empty.
            if (AppService.GetService<Privotec.Interface.ITradeCallerManagerService>().GetTradeCallersCount() == 0) return;
            // The delegate reads _qryControl when clicked, not when the item is built.
            DiyMenuItem cleanDataMenuItem = new DiyMenuItem("清除交易记录", false, delegate() { _qryControl.ClearLog(); });
            _menuItems.Add(cleanDataMenuItem);
        }

        public override string GetOtherConfig()
        {
            // This control persists no extra configuration.
            return string.Empty;
        }

        public override void SetOtherConfig(string config)
        {
        }
    }
}
