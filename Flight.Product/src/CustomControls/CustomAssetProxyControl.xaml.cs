/*
 * Hosts the asset panel inside the trade custom-control frame. The constructor creates one account
 * selector and passes it to a new CustomAssetControl, places that control in a grid, and wraps the
 * grid with the lock and not-logged-in overlay. The panel's asset subscription is started or
 * stopped from the trade-caller count at construction, then from RefreshUI on each login change.
 * The control also supplies the menu items for the current login state and product type, and
 * releases the inner control when disposed.
 */
using Flight.API;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.UI;
using Privotec.UI.Controls;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using Jalsavan.Sdk;


namespace Flight.Product.CustomControls
{
    public class CustomAssetProxyControl : TradeCustomControl, IDiyMenuItemSettable
    {
        protected Grid gridMain = new Grid();
        /// <summary>
        /// Created once in the constructor and kept for the control's lifetime; Dispose calls
        /// Release on it through a null check.
        /// </summary>
        private CustomAssetControl assertControl = null;
        private List<DiyMenuItem> menuItems = new List<DiyMenuItem>();
        public CustomAssetProxyControl()
        {
            this.HorizontalAlignment = HorizontalAlignment.Stretch;
            this.VerticalAlignment = VerticalAlignment.Stretch;
            this.SetBackgroundKey(BrushKeys.F1);
            this.SetResourceReference(Control.ForegroundProperty, BrushKeys.DataUnchanged);
            this.SetResourceReference(Control.FontSizeProperty, FontKeys.Normal);

            // The same selector instance is shared with the inner control, so the trade-setting
            // menu action and the asset totals use one account selection.
            _accountControl = new MultiAccountsControl() { Margin = new Thickness(8, 13, 0, 0) };
            this.assertControl = new CustomAssetControl(this._accountControl);
            this.gridMain.AddChildFLight(this.assertControl);

            UIElement unLogined = GetUnLoginedPanel();
            var gridLock = SetLockAndUnloginMantle(this.gridMain);
            this.Child = gridLock;
            // The first state is decided by whether any trade caller exists; RefreshUI handles
            // later login changes.
            if (AppService.GetService<ITradeCallerManagerService>().GetTradeCallersCount() > 0)
            {
                unLogined.Visibility = Visibility.Collapsed;
                this.assertControl.StartSubscribeAssetInfo();
            }
            else
            {
                unLogined.Visibility = Visibility.Visible;
                this.assertControl.StopSubscribeAssetInfo();
            }
        }

        public List<DiyMenuItem> MenuItems
        {
            get
            {
                // The list is built lazily and rebuilt when empty, so it stays empty while no
                // trade caller is logged in.
                if (this.menuItems.Count == 0)
                {
                    this.InitMenuItems();
                }
                return this.menuItems;
            }

            set
            {
                // The menu list comes from login state and product type, and setting it from
                // outside is refused.
                throw new NotImplementedException("不允许set MenuItems");
            }
        }

        public override void RefreshUI(bool traderLogined)
        {
            // Menu items are rebuilt before the subscription changes, so after a logout the list
            // is emptied and the getter returns no items.
            this.InitMenuItems();
            if (traderLogined)
            {
                this.assertControl.StartSubscribeAssetInfo();
            }
            else
            {
                this.assertControl.StopSubscribeAssetInfo();
            }
        }

        private void InitMenuItems()
        {
            this.menuItems.Clear();
            // With no trade caller, no menu items are offered.
            if (AppService.GetService<ITradeCallerManagerService>().GetTradeCallersCount() == 0)
            {
                return;
            }

            //加载菜单项
            this.menuItems.Add(new DiyMenuItem("账户数据设置", false, this.OpenSettingWindowMouseDown));
            // Only the Flight product type gets the trade-setting entry; the multi-account item is
            // added for every logged-in state.
            if (ApiController.Instance.ProductType == ProductType.Flight)
            {
                // The lambda reads SelectedAccount when the item is clicked, not when the menu is
                // built, and it runs the action DoTradeSetting returns right away.
                this.menuItems.Add(new DiyMenuItem("交易设置", false, () => CustomHelper.DoTradeSetting(_accountControl.SelectedAccount)()));
            }

            this.menuItems.Add(CustomHelper.CreateMultiAccountMenuItem());
        }

        private void OpenSettingWindowMouseDown()
        {
            // The confirmation result is not used here; the inner control picks up saved settings
            // through its own config subscription.
            this.assertControl.OpenConfigWindows();
        }

        protected override void Dispose(bool isDisposing)
        {
            base.Dispose(isDisposing);
            // Release comes after the base dispose and detaches the inner control's service and
            // config subscriptions.
            assertControl?.Release();
        }

        /// <summary>
        /// No extra settings are stored for this control, and SetOtherConfig ignores what it is
        /// given.
        /// </summary>
        public override string GetOtherConfig()
        {
            return string.Empty;
        }

        public override void SetOtherConfig(string config)
        {
        }
    }
}
