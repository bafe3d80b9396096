/*
 * Hosts a grid-strategy page in a trade custom control. The page exists only while a trade caller
 * is present and is disposed on logout. The page is built with the shared account selector and
 * receives its code from SetCurrentCodeAsync each time security changes. While the page reports
 * Running, handlers on the parent container and the owner window cancel removal or closing with a
 * prompt, and security changes are locked. Any other state removes those handlers and releases the
 * lock. The page's layout height drives the container size.
 */
using Flight.Base;
using Flight.Quote;
using Flight.Sdk;
using Privotec.Core;
using Privotec.Interface;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Privotec.UI;
using Jalsavan.Sdk;
using Privotec.UI.Controls;
using Privotec.Sdk;
using Privotec.CompositeControl;
using Privotec.Sdk.ModuleModel;

namespace Flight.Product.CustomControls.Strategy
{
    public class GridStrategyCustom : TradeCustomControl, IDiyMenuItemSettable, ISecuritySettable
    {
        private List<DiyMenuItem> _menuItems;
        public List<DiyMenuItem> MenuItems
        {
            get
            {
                // The list is rebuilt on every read, and the setter ignores its value.
                InitMenuItems();
                return _menuItems;
            }

            set { }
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
                if(_security == value)
                {
                    return;
                }
                _security = value;

                // This call is not awaited, so the setter returns before the page receives the new
                // code.
                SetCurrentCodeAsync(_security);
            }
        }

        private Code_F _currentCode;
        private Grid _gridMain;
        private GridStrategyPage _strategyPage;        
        /// <summary>
        /// This cover is built by CreateMatte with a notice text. It starts collapsed, and both
        /// AddContentControl and the logout branch of RefreshUI collapse it again.
        /// </summary>
        private Border _disableBorder;

        public GridStrategyCustom()
        {
            _menuItems = new List<DiyMenuItem>();
            _currentCode = Code_F.BadValue;
            _disableBorder = new Border()
            {
                Visibility = Visibility.Collapsed,
            };
            _accountControl = new MultiAccountsControl
            {
                Margin = new Thickness(8, 0, 0, 0),
                Height = 40
            };

            _gridMain = new Grid();
            _gridMain.SetBackgroundKey(BrushKeys.F1);
            CreateMatte(_disableBorder, null, "模拟交易已支持，实盘即将上线");            
            _gridMain.Children.Add(_disableBorder);
            // Without a trade caller the page is not built here. RefreshUI adds it later, on
            // login.
            if (AppService.GetService<Privotec.Interface.ITradeCallerManagerService>().GetTradeCallersCount() > 0)
            {
                AddContentControl(_gridMain);
            }

            // The not-logged-in cover is stacked over _gridMain, and the trade-lock panel is
            // layered above both in gridContainer.
            Grid gridStrategy = new Grid();
            var unloginedCover = GetUnLoginedPanel();
            gridStrategy.Children.Add(_gridMain);
            gridStrategy.Children.Add(unloginedCover);
            SetLockGridEffect(_gridMain, gridStrategy);
            
            Grid gridContainer = new Grid();
            gridContainer.Children.Add(gridStrategy);
            gridContainer.Children.Add(GetTradeLockPanel());

            Child = gridContainer;
        }
        private async Task SetCurrentCodeAsync(Security security)
        {
            var code = await UpdateUnSupportCover(security);
            // A result for a security that has since been replaced is discarded. Unlike the
            // mouse-order control, a bad code is still stored and handed to the page.
            if (security != _security) return;
            _currentCode = code;
            if (_strategyPage != null) _strategyPage.Code = code;
        }
        /// <summary>
        /// Builds the page, starts an unawaited code update, adds the unsupported-trade panel above
        /// the page and hooks the page events. RefreshUI calls this only while _strategyPage is
        /// null.
        /// </summary>
        void AddContentControl(Grid grid)
        {
            _strategyPage = new GridStrategyPage(_accountControl);
            SetCurrentCodeAsync(security);
            grid.Children.Add(_strategyPage);            
            grid.Children.Add(GetUnSupportTradePanel());
            _strategyPage.StrategyStateChanged += StrategyPage_StrategyStateChanged;
            _strategyPage.LayoutChanged += StrategyPage_LayoutChanged;
            _disableBorder.Visibility = Visibility.Collapsed;            
        }
        private void StrategyPage_LayoutChanged(double height)
        {
            // Only the height is forwarded, and the width argument is 0.
            this.SetContainerSize(0, height);
        }
        private void ParentContainer_Removing(object sender, CancelEventArgs e)
        {
            // While the strategy runs, removing this control from its container is cancelled and a
            // prompt is shown.
            if (_strategyPage?.StrategyState == StrategyState.Running)
            {
                Privotec.CompositeControl.DialogWindowShow.OnlyLeftButtonShow("网格策略正在运行，请先停止网格策略", null, this.GetOwnerWindow(), "提示", true);
                
                e.Cancel = true;
            }
        }
        private void GridStrategyCustom_WindowBeforeClosing(object sender, CancelEventArgs e)
        {
            // Only non-primary LayoutWindow closes are cancelled, so closing the primary window
            // proceeds.
            if (sender is LayoutWindow l && l.IsPrimary == false)
            {
                e.Cancel = true;
                Privotec.CompositeControl.DialogWindowShow.OnlyLeftButtonShow("网格策略正在运行，请先停止网格策略", null, this.GetOwnerWindow(), "提示", true);
            }
        }        

        private void StrategyPage_StrategyStateChanged(StrategyState obj)
        {
            // The guard handlers are attached on Running and detached on every other state, so
            // they act only while a strategy runs.
            if (obj == StrategyState.Running)
            {
                GetParentContainer().Removing += ParentContainer_Removing;
                this.GetOwnerWindow().WindowBeforeClosing += GridStrategyCustom_WindowBeforeClosing;
            }
            else
            {
                GetParentContainer().Removing -= ParentContainer_Removing;
                this.GetOwnerWindow().WindowBeforeClosing -= GridStrategyCustom_WindowBeforeClosing;
            }
            // Locking sets IsSecurityChangeable to false, so the container cannot switch the
            // security under a running strategy.
            LockSecurity(obj == StrategyState.Running);
        }
        protected override void Dispose(bool isDisposing)
        {
            base.Dispose(isDisposing);
            if (_strategyPage != null)
            {
                // The page events are unhooked before the page is disposed. The shared account
                // selector is disposed afterwards.
                _strategyPage.StrategyStateChanged -= StrategyPage_StrategyStateChanged;
                _strategyPage.LayoutChanged -= StrategyPage_LayoutChanged;
                _strategyPage.Dispose();
            }
            _accountControl?.Dispose();
        }

        public override void RefreshUI(bool traderLogined)
        {
            // Login with no page builds one. Logout removes the page and the unsupported-trade
            // panel, disposes the page and nulls the field so a later login rebuilds it.
            if(traderLogined && _strategyPage == null)
            {
                AddContentControl(_gridMain);
            }
            else if(!traderLogined)
            {
                if (_strategyPage != null)
                {                    
                    if (_gridMain != null)
                    {
                        _gridMain.Children.Remove(_strategyPage);
                        _gridMain.Children.Remove(GetUnSupportTradePanel());
                    }
                    _strategyPage?.Dispose();
                    _strategyPage = null;
                }
                _disableBorder.Visibility = Visibility.Collapsed;
            }
        }

        void InitMenuItems()
        {
            _menuItems.Clear();                       
            DiyMenuItem strategySettingMenuItem = new DiyMenuItem("网格策略设置", false, GridStrategySetting);
            _menuItems.Add(strategySettingMenuItem);
        }
        private void GridStrategySetting()
        {
            // The menu action and its menu path are reported through CbasCenter before the modal
            // settings window opens.
            CbasCenter.SendCbas(260, FKeyInput.Menu, FMouseInput.None, new string[] { "自定义", "策略", "网格策略", "设置" });
            new GridStrategySettingWindow()
            {
                Owner = this.GetOwnerWindow()
            }.ShowDialog();
        }

        internal void LockSecurity(bool isLock)
        {            
            GetParentContainer().IsSecurityChangeable = !isLock;
        }

        /// <summary>
        /// This control persists no extra configuration.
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
