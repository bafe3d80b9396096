/*
 * Builds a borderless transfer window for one account: a custom title bar with an icon, a title
 * and a close button, above a CapitalWidget for that account. The constructor sizes and places the
 * window, then InitView assembles the controls. The window closes through the close button or the
 * EscExtension hotkey.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Flight.Base;
using Flight.Product.Controls;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using Jalsavan.Sdk;
namespace Flight.Product
{
    public class TranferAccountWindow : TradeWindow
    {
        readonly DockPanel MainPanel = new DockPanel() { HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch, VerticalAlignment = System.Windows.VerticalAlignment.Stretch };
        /// <summary>
        /// LastChildFill is off so the close button docked right stays at the right edge instead of
        /// stretching across the bar.
        /// </summary>
        readonly DockPanel dpanelTitleBar = new DockPanel() { LastChildFill = false, HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch};
        readonly Label lblTitle = new Label()
        {
            FontWeight = System.Windows.FontWeights.ExtraBold,
            Padding = new System.Windows.Thickness(0),
            VerticalAlignment = System.Windows.VerticalAlignment.Center,
            VerticalContentAlignment = System.Windows.VerticalAlignment.Center
        };

        public FlightSystemButton closeButton = new FlightSystemButton { ButtonType = FlightSystemButtonType.Close };
        readonly System.Drawing.Icon AppIcon;

        public TranferAccountWindow(Window parentWin,BrokerAccount account) : base(isMain:false)
        {
            // AppIcon is read from the file of the entry assembly.
            AppIcon = System.Drawing.Icon.ExtractAssociatedIcon(Assembly.GetEntryAssembly().Location);
            HideCaptionBar();
            base.Owner = parentWin;
            SetShowInTaskbar(false);


            base.Width = 780;
            base.Height = 275;
            // Centres using only the main window's size, not its position, and clamps at 0; for
            // example, a main width of 1280 gives (1280 - 780) / 2 = 250, while any width under
            // 780 gives 0.
            base.Left = Math.Max((Application.Current.MainWindow.Width - base.Width) / 2, 0);
            base.Top = Math.Max((Application.Current.MainWindow.Height - base.Height) / 2, 0);
            base.Left = base.Left < 0 ? 0 : base.Left;
            base.Top = base.Top < 0 ? 10 : base.Top;
            base.Content = MainPanel;

            InitView(account);

            this.Closing += TranferAccountWindow_Closing;

            this.PreviewKeyDownAction += this.HotKeyHandle;
            this.EnableDragging();

        }
        /// <summary>
        /// On EscExtension the window closes only if it is visible, marks the key handled, and
        /// still passes the hotkey on through HotKeyManager.SendAction.
        /// </summary>
        void HotKeyHandle(HotkeyEnum hotkeyEnum, object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (hotkeyEnum == HotkeyEnum.EscExtension)
            {
                if (!this.IsVisible)
                    return;
                Close();
                e.Handled = true;
                HotKeyManager.SendAction(hotkeyEnum);
            }
        }

        private void TranferAccountWindow_Closing(object sender, CancelEventArgs e)
        {
            // Content is cleared so MainPanel is detached from the window as it closes.
            if (CaptionBar != null)
            {
                Content = null;
            }
        }

        private void CloseButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }
        void InitView(BrokerAccount account)
        {


            MainPanel.SetBackgroundKey(BrushKeys.F1);

            var imgicon = new Image
            {
                Height = 24,
                Width = 24,
                Margin = new System.Windows.Thickness(4, 3, 8, 3),
                Source = CreateIconImageSource()
            };
            dpanelTitleBar.AddChildFLight(imgicon, Dock.Left);
            // The title text depends on whether CompanyCollection.IsMoNi reports true for the
            // account.
            if(CompanyCollection.IsMoNi(account))
            {
                lblTitle.Content = "模拟期货账户转账";
            }
            else
            {
                lblTitle.Content = "国内期货账户转账";
            }
            
            dpanelTitleBar.AddChildFLight(lblTitle, Dock.Left);

            closeButton.Click += CloseButton_Click;
            dpanelTitleBar.AddChildFLight(closeButton, Dock.Right);
            dpanelTitleBar.SetBackgroundKey(BrushKeys.F3);
            dpanelTitleBar.Height = 30;
            MainPanel.AddChildFLight(dpanelTitleBar, Dock.Top);

            var capitalwidget = new CapitalWidget(account)
            {
                Margin = new System.Windows.Thickness(1, 1, 0, 1)
            };
            // Added last, so with MainPanel's default LastChildFill it fills the space under the
            // title bar.
            MainPanel.AddChildFLight(capitalwidget, Dock.Top);
        }
    }
}
