/*
 * Hosts the custom-arbitrage security grid, fills it from DiyArbitrageContractManager and keeps it
 * updated through that manager's static DiyArbitrageListChanged event. Grid selections are passed
 * on through SelectionChanged and forwarded to the console quote service. An add icon opens the
 * edit window and is shown only while the list is short. Next to the icon, a one-time guide tip is
 * shown until it is closed, and closing it stores a flag in the title-bar user config. Dispose
 * releases the grid and unsubscribes from the static event.
 */
using Privotec.Cbas;
using Privotec.CompositeControl;
using Privotec.Core;
using Jalsavan.Sdk;
using Jalsavan.Sdk.DiyArbitrage;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Sdk;
using Privotec.Sdk.ModuleModel;
using Privotec.UI;
using Privotec.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// Interaction logic for DiyArbitrageGridControl.xaml
    /// </summary>
    public partial class DiyArbitrageGridControl : ContentControl, IDisposable
    {
        /// <summary>
        /// Created in InitSecurityGrid; the code casts it to several grid interfaces, so the widget
        /// is expected to implement them.
        /// </summary>
        private Widget _securityGrid;
        private bool _isNeedGotoQuotationPage;
        /// <summary>
        /// Last security sent to the console service, used so that selecting the same security
        /// again does not send it twice.
        /// </summary>
        private Security _lastNotifiedSecurity = Security.BadSecurity;

        /// <summary>
        /// Raised on every selection change with the first selected security, even when it is the
        /// same as the last one.
        /// </summary>
        public event Action<object, Security> SelectionChanged;

        public DiyArbitrageGridControl(bool isNeedGotoQuotationPage = true)
        {
            _isNeedGotoQuotationPage = isNeedGotoQuotationPage;
            this.InitializeComponent();
            // Not awaited: the grid is built and attached right away, while the security list
            // arrives later, after the await inside.
            InitSecurityGrid();

            this.IsVisibleChanged += DiyArbitrageGridControl_IsVisibleChanged;
            // Static event: until Dispose removes this handler, the manager keeps this control
            // reachable.
            DiyArbitrageContractManager.DiyArbitrageListChanged += DiyArbitrageManager_DiyArbitrageListChanged;
        }

        private void DiyArbitrageGridControl_IsVisibleChanged(
            object sender,
            DependencyPropertyChangedEventArgs e)
        {
            // Hiding the control closes the tip, and CloseGuideTip also stores the "already shown"
            // flag whenever the tip has been built.
            if (this.IsVisible != true)
            {
                CloseGuideTip();
            }
        }

        private async Task InitSecurityGrid()
        {
            var model = new SecurityGridModel()
            {
                ReqBlock = new Block(-9, "自定义套利"),
                IsSupportOrderMenuItem = true,
                BoardType = board_type.DiyArbitrage,
                SortField = QuoteFields.original_code,
                SortOrder = SortOrder.ASC,
                GridDisplayName = "自定义套利",
                DefaultFrozenColumnCount = 4,
                IsSupportColumnSet = true,
                IsSupportGoToQuotationPage = _isNeedGotoQuotationPage,
                IsFromArbitrageRightMeun = true,
                IsSupportAddArbitrageMenuItem = true,
                IsSupportMarkSortMenuItem = true,
                IsSupportAddSecurityIcon = true,
            };

            _securityGrid = SecurityGridHelper.CreateSecurityGridByType(model);
            (_securityGrid as ISecurityGridViewInterface).ColumnWidthChangeable = true;
            (_securityGrid as ISecurityGridViewInterface).ColumnSortable = false;
            (_securityGrid as ISecurityGridScrollBar).HorizontalScrollbarIsVisible = true;
            (_securityGrid as ISecurityGridSelectionInterface).SecuritySelectionChanged += DiyArbitrageGridControl_SecuritySelectionChanged;
            _borderGrid.Child = _securityGrid;

            // The list is fetched only after the grid is attached, so the grid starts out empty
            // until this returns.
            var securities = await DiyArbitrageContractManager.GetDiyArbitrageSecurityList();
            (_securityGrid as ISecurityGrid).OutSetLocalSecurities(securities);
            UpdateAddIconVisibility(securities);
        }

        private void DiyArbitrageManager_DiyArbitrageListChanged(List<Security> securities)
        {
            // Runs the update on the control's dispatcher, so the grid and icon change on the UI
            // thread whichever thread raises the event.
            this.Dispatcher.InvokeAsync(() =>
            {
                UpdateAddIconVisibility(securities);
                (_securityGrid as ISecurityGrid).OutSetLocalSecurities(securities);
            });
        }

        /// <summary>
        /// Sends a click action, closes the guide tip (which stores its flag) and opens the edit
        /// window in Add mode with no existing contract.
        /// </summary>
        private void _iconAdd_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CbasControl.SendActionInPage(
                25147,
                CbasKeyInput.NoneKey,
                CbasMouseInput.LeftButtonDown,
                new string[] { "自定义套利", "新建" });

            CloseGuideTip();
            DiyArbitrageEditControl.ShowDiyArbitrageEditWindow(
                Window.GetWindow(this),
                DiyArbitrageOperation.Add,
                null);
        }

        private void DiyArbitrageGridControl_SecuritySelectionChanged(object sender, EventArgs e)
        {
            var securityGrid = _securityGrid as ISecurityGridSelectionInterface;
            if (securityGrid == null)
            { return; }

            if (securityGrid.SelectedSecurities == null || securityGrid.SelectedSecurities.Count == 0)
            { return; }

            var security = securityGrid.SelectedSecurities[0];

            this.SelectionChanged?.Invoke(sender, security);

            // Only a change of the first selected security reaches the console service;
            // re-selecting the same one stops here.
            if (_lastNotifiedSecurity == security)
            { return; }

            _lastNotifiedSecurity = security;
            AppService.GetService<IConsoleEventService>().InvokeQuoteSecurityChanged(security.Market.ToString(), security.Code.ToString());
        }

        private void UpdateAddIconVisibility(List<Security> securities)
        {
            // Shown for a null list or up to 4 securities; for example, 4 keeps the icon and a 5th
            // hides it.
            _iconAdd.Visibility = securities == null ||
                securities.Count <= 4 ? Visibility.Visible : Visibility.Collapsed;

            // IsVisible is also false while this control or an ancestor is hidden, so in that case
            // the tip is closed even when the icon's own Visibility is Visible.
            if (_iconAdd.IsVisible == false)
            {
                CloseGuideTip();
                return;
            }

            this.ShowGuideTip();
        }

        #region 引导小贴士相关逻辑

        /// <summary>
        /// The tip is built lazily once and added to _stackIconAdd; after that it is only
        /// collapsed, never rebuilt.
        /// </summary>
        private Grid _gridGuide;

        private void ShowGuideTip()
        {
            if (_iconAdd.IsVisible == false) { return; }
            var value = TitleBarUserConfigManagement.instance.GetValue(TitleBarUserConfigManagement.ShowedAddDiyArbitrageTip);
            // The stored flag is compared without regard to case; once it is "True", the tip is
            // never built again.
            if (value.Equals("True", StringComparison.OrdinalIgnoreCase)) { return; }

            // Only the first call builds the tip; later calls do not make a collapsed tip visible
            // again.
            if (_gridGuide == null)
            {
                var stackPanel = new StackPanel { Orientation = Orientation.Horizontal };
                var textBlock = new TextBlock { Text = "立即新建自定义套利" };
                textBlock.SetForegroundKey(BrushKeys.Gray9);
                textBlock.SetFontSizeKey(FontKeys.Small);

                var close = new PrivotecIcon("GeometryGroup.CloseBtn");
                close.SizePattern = IconSizePattern.Small;
                close.Cursor = Cursors.Hand;
                close.Margin = new Thickness(5, 0, 0, 0);
                close.MouseDown += Close_MouseDown;

                stackPanel.Children.Add(textBlock);
                stackPanel.Children.Add(close);

                this._gridGuide = new HornTipContainer(stackPanel, 168, new Thickness(25, 0, 0, 0))
                {
                    Margin = new Thickness(110, 0, 0, 0)
                };
                _stackIconAdd.Children.Add(this._gridGuide);
            }
        }

        private void Close_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.CloseGuideTip();
        }

        /// <summary>
        /// Does nothing if the tip was never built; otherwise it hides the tip and stores the flag,
        /// so the tip stays hidden in later sessions.
        /// </summary>
        private void CloseGuideTip()
        {
            if (_gridGuide != null)
            {
                _gridGuide.Visibility = Visibility.Collapsed;
                TitleBarUserConfigManagement.instance.SetValue(TitleBarUserConfigManagement.ShowedAddDiyArbitrageTip, "True");
            }
        }
        #endregion

        /// <summary>
        /// Must be called to release the grid and to drop the static subscription made in the
        /// constructor.
        /// </summary>
        public void Dispose()
        {
            ((IDisposable)_securityGrid)?.Dispose();

            DiyArbitrageContractManager.DiyArbitrageListChanged -= DiyArbitrageManager_DiyArbitrageListChanged;
        }
    }
}
