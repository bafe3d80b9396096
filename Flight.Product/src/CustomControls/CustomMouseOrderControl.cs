/*
 * Hosts a mouse-order panel in a trade custom control and keeps one quote subscription in step
 * with the selected security. The panel is wrapped in the unsupported-trade cover and in the lock
 * and not-logged-in mantle. A change of security, or a refresh after login, runs
 * SetCurrentCodeAsync, which resolves the code through UpdateUnSupportCover and then resubscribes
 * quotes and passes the code to the panel. The subscription id taken at construction is shared by
 * SubQuote, the logout branch of RefreshUI and Dispose. Menu items depend on whether any trade
 * caller is registered.
 */
using Flight.API;
using Flight.Base;
using Flight.Quote;
using Flight.Sdk.Business;
using Privotec.Core;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Sdk.ModuleModel;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Jalsavan.Sdk;

namespace Flight.Product.CustomControls
{
    class CustomMouseOrderControl : TradeCustomControl, IDiyMenuItemSettable, ISecuritySettable
    {
        private MouseOrderControl _mouseOrderControl;   
        /// <summary>
        /// Taken once from QuoteManager.Instance.InstanceID, so this control has one subscription
        /// slot, and each SubQuote call replaces whatever that slot held.
        /// </summary>
        private int _quoteSubId;
        protected Grid gridMain = new Grid();
        private List<DiyMenuItem> menuItems = new List<DiyMenuItem>();
        public List<DiyMenuItem> MenuItems 
        {
            get
            {
                // A rebuild happens whenever the list is empty, and InitMenuItems leaves it empty
                // while no trade caller exists, so reads before login keep retrying. RefreshUI
                // also rebuilds the list.
                if (menuItems.Count == 0)
                {
                    InitMenuItems();                    
                }
                return menuItems;
            }
            set
            {
                // The list is only filled internally, and any assignment throws.
                throw new NotImplementedException("不允许set MenuItems");
            }
        }

        public CustomMouseOrderControl()
        {
            _quoteSubId = QuoteManager.Instance.InstanceID;
            base.HorizontalAlignment = HorizontalAlignment.Stretch;
            base.VerticalAlignment = VerticalAlignment.Stretch;
            this.SetBackgroundKey(BrushKeys.F1);
            SetResourceReference(System.Windows.Controls.Control.ForegroundProperty, BrushKeys.DataUnchanged);
            SetResourceReference(System.Windows.Controls.Control.FontSizeProperty, FontKeys.Normal);

            // The order panel and the trade-setting menu item share this selector, which supplies
            // SelectedAccount when that item runs.
            _accountControl = new MultiAccountsControl
            {
                Margin = new Thickness(8, 13, 0, 0)
            };            
            _mouseOrderControl = new MouseOrderControl(_accountControl);

            gridMain.AddChildFLight(_mouseOrderControl);
            UIElement unLoginedPanel = GetUnLoginedPanel();
            // The unsupported-trade panel is added after gridMain in the same Grid, so it draws
            // over the order panel. SetLockAndUnloginMantle then wraps both.
            Grid unSupportPanelGrid = new Grid();
            unSupportPanelGrid.Children.Add(gridMain);
            unSupportPanelGrid.Children.Add(GetUnSupportTradePanel());
            Grid containerGrid = SetLockAndUnloginMantle(unSupportPanelGrid);
            Child = containerGrid;
            // The initial cover state follows the trade-caller count at construction. For example,
            // a count of 0 makes the not-logged-in panel visible.
            if (AppService.GetService<ITradeCallerManagerService>().GetTradeCallersCount() > 0)
            {
                unLoginedPanel.Visibility = Visibility.Collapsed;
            }
            else
            {
                unLoginedPanel.Visibility = Visibility.Visible;
            }
        }        
        void InitMenuItems()
        {
            menuItems.Clear();            
            // With no trade caller the list stays empty, so no menu is offered.
            if (AppService.GetService<ITradeCallerManagerService>().GetTradeCallersCount() == 0) return;

            DiyMenuItem tradeSettingMenu = new DiyMenuItem("交易设置", false, delegate()
            {
                CustomHelper.DoTradeSetting(_accountControl.SelectedAccount, SettingType.AcceleratedOrder);
            });            
            // The trade-setting entry appears only for ProductType.Guara, while the multi-account
            // entry is added whenever a trade caller exists.
            if (ApiController.Instance.ProductType == ProductType.Guara)
            {
                menuItems.Add(tradeSettingMenu);
            }

            menuItems.Add(CustomHelper.CreateMultiAccountMenuItem());
        }
        protected override void Dispose(bool isDisposing)
        {
            base.Dispose(isDisposing);
            // The panel is disposed first and the quote slot is released next. The instance check
            // skips the unsubscribe when no QuoteManager exists.
            _mouseOrderControl?.Dispose();
            if (QuoteManager.Instance != null)
            {
                QuoteManager.Instance.QuoteRequestUnSub(_quoteSubId);
            }
        }

        public override string GetOtherConfig()
        {
            return _mouseOrderControl.GetDiyConfig();
        }

        public override void SetOtherConfig(string config)
        {
            _mouseOrderControl.SetDiyConfig(config);
        }
        public override void RefreshUI(bool traderLogined)
        {
            // The menu is rebuilt because the trade-caller count may have changed with this login
            // state.
            InitMenuItems();
            if (traderLogined)
            {
                // This call is not awaited, so RefreshUI returns before the code is resolved. The
                // asset-info subscription starts at once.
                _ = SetCurrentCodeAsync(_security);
                _mouseOrderControl?.StartSubscribeAssetInfo();
            }
            else
            {
                if (QuoteManager.Instance != null)
                {
                    // On logout only the quote subscription is dropped, and the order panel keeps
                    // its last code.
                    QuoteManager.Instance.QuoteRequestUnSub(_quoteSubId);
                }
            }
        }
        
        private Security _security;
        public Security security
        {
            get
            {
                return _security;
            }
            set
            {
                // An equal security returns early, so resolving and resubscribing happen only on a
                // real change.
                if (_security == value)
                {
                    return;
                }
                _security = value;

                _ = SetCurrentCodeAsync(_security);
            }
        }
        private void SubQuote(Code_F code)
        {

            // The previous set is released before the bad-code check, so a bad code leaves nothing
            // subscribed.
            QuoteManager.Instance.QuoteRequestUnSub(_quoteSubId);
            if (code.IsBad) { return; }
            List<Code_F> codes = new List<Code_F> { code };
            // For CBBC codes the InstrumentId code is subscribed alongside the code itself.
            if (code.ProductClass == ProductClass.CBBC)
            {
                codes.Add(code.InstrumentId);
            }
            // For TAS codes the display code with "TAS" removed is also subscribed. For example, a
            // display code "ABCTAS" adds "ABC".
            if (code.IsTAS())
            {
                codes.Add(code.DisplayCode.Replace("TAS", ""));
            }
            QuoteManager.Instance.QuoteRequestSub(_quoteSubId, codes, null);
        }     

        private async Task SetCurrentCodeAsync(Security security)
        {
            var code = await UpdateUnSupportCover(security);
            // If security changed during the await, the result is dropped, so a slower earlier
            // lookup cannot overwrite the newer code.
            if (code.IsBad || security != _security)
            {
                return;
            }            
            SubQuote(code);
            _mouseOrderControl.SetCode(code);
        }
    }
}
