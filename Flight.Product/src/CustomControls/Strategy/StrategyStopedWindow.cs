/*
 * Hosts StrategyStopedPage in a caption-less, draggable dialog owned by the main window, with its
 * own title bar and close button. The page's Close result becomes DialogResult. Every close path
 * disposes the page before closing the window, so its timer and quote subscription are released. A
 * trade-query request is forwarded through ShowTradeInfo on a background task while the window
 * closes.
 */
using Flight.Base;
using Privotec.CompositeControl;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Flight.Product.CustomControls.Strategy
{
    using Privotec.UI;
    using Privotec.UI.Controls;
    using System.Threading.Tasks;

    public class StrategyStopedWindow : TradeWindow
    {
        public event Action ShowTradeInfo;
        private StrategyStopedPage _page = null;
        public FlightSystemButton closeButton = new FlightSystemButton() { ButtonType = FlightSystemButtonType.Setting };

        public StrategyStopedWindow(string message, string stopStrategyMode, StrategyRunningInfo runningInfo, PositionInfo position, bool autoClosePosition = false)
            : base(isMain: false)
        {
            HideCaptionBar();
            this.Height = 229;
            this.Width = 434;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.EnableDragging();
            this.Owner = Application.Current.MainWindow;
            this.FontSize = 12;

            var windowPanel = new StackPanel();
            windowPanel.SetBackgroundKey(BrushKeys.F1);
            windowPanel.SetResourceReference(Control.ForegroundProperty, BrushKeys.C1);
            this.Title = "策略结束提示";

            DockPanel topPanel = new DockPanel() { Height = 30, LastChildFill = false };
            topPanel.SetBackgroundKey(BrushKeys.F3);

            Label lblTitle = new Label() { Content = "网格策略结束提示", FontWeight = FontWeights.ExtraBold, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(5, 0, 0, 0) };
            topPanel.AddChild(lblTitle, Dock.Left);

            topPanel.AddChild(closeButton, Dock.Right);
            closeButton.Click += this.CloseButton_Click;

            windowPanel.Children.Add(topPanel);

            // Without a position the window shrinks from 434 to 294 wide.
            if (position is null)
            {
                this.Width = this.Width - 140;
            }

            _page = new StrategyStopedPage(message, stopStrategyMode, runningInfo, position, autoClosePosition);
            _page.Close += Page_Close;
            _page.QryTradeInfo += Page_QryTradeInfo;
            windowPanel.Children.Add(_page);
            this.Content = windowPanel;
        }

        private void Page_QryTradeInfo()
        {
            // Task.Run means ShowTradeInfo handlers run on a thread-pool thread and may still be
            // running after this window has closed. Handlers that touch UI must marshal back
            // themselves.
            Task.Run(() =>
            {
                ShowTradeInfo?.Invoke();
            });

            _page.Dispose();
            this.Close();
        }

        /// <summary>
        /// Reveals the page's trade-query button, whose click leads to Page_QryTradeInfo.
        /// </summary>
        public void ShowQryTradeEntry()
        {
            _page.VisibleTradeButton();
        }

        private void Page_Close(bool result)
        {
            // Passes the page's true/false to a ShowDialog caller. CloseButton_Click then disposes
            // the page and closes the window.
            DialogResult = result;
            CloseButton_Click(null, null);
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            _page.Dispose();
            Close();
        }
    }
}
