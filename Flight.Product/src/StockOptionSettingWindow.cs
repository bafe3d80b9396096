/*
 * Shows the stock-option settings page in a fixed 600 by 560 window with a custom title bar, of
 * which at most one instance exists at a time. GetInstance creates the window lazily and returns
 * the same one until it closes; the Closed handler then clears the static reference so the next
 * call builds a new window and page. GotoPage shows the window only when the trade caller service
 * reports at least one caller, and optionally forwards a SettingType to the page.
 */
using Flight.Base;
using Privotec.CompositeControl;
using Privotec.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Jalsavan.Sdk;
using Privotec.Interface.Rpc;
using Privotec.Interface;
using Flight.Sdk.Business;

namespace Flight.Product
{
    public class StockOptionSettingWindow : TradeWindow
    {
        private FlightSystemButton _btnClose = new FlightSystemButton { ButtonType = FlightSystemButtonType.Close };
        private System.Windows.Controls.Image _imageIcon = new System.Windows.Controls.Image()
        {
            Width = 24,
            Height = 24,
            Margin = new Thickness(4, 0, 4, 0),
            Source = WindowCaptionBar.CreateIconImageSource()
        };

        /// <summary>
        /// Shared instance; null until first requested and again after the window closes.
        /// </summary>
        private static StockOptionSettingWindow _instance;
        private TextBlock _tbkTitle;
        private StockOptionSettingPageWidget _settingPage;

        /// <summary>
        /// The account is used only when a new window is created; while one is open, later calls
        /// get the existing window still bound to the earlier account.
        /// </summary>
        public static StockOptionSettingWindow GetInstance(BrokerAccount account)
        {
            if (_instance == null)
            {
                _instance = new StockOptionSettingWindow(account);
            }

            return _instance;
        }

        private StockOptionSettingWindow(BrokerAccount account) : base(false)
        {
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Height = 560;
            Width = 600;
            SetTitleContent("股票期权交易设置");
            Title = "股票期权交易设置";
            _settingPage = new StockOptionSettingPageWidget(account);
            // The system caption bar is hidden, so InitView supplies the replacement: a title grid
            // that drags the window and a close button.
            this.EnableEscapeQuit();
            HideMaxAndMinBtn();
            HideCaptionBar();
            InitView();
            Closed += OnWindowClosed;
        }

        private void OnWindowClosed(object sender, EventArgs e)
        {
            // A closed WPF window cannot be shown again, so the reference is dropped and
            // GetInstance builds a fresh one next time.
            _instance = null;
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void GridTitle_MouseLeftButtonDown(object sender, MouseEventArgs e)
        {
            // DragMove throws unless the left button is down, so the state is checked before
            // calling it.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        public void GotoPage(Window ownerWindow = null, SettingType settingType = SettingType.首页)
        {
            // With no trade callers the call returns before setting Owner or showing the window.
            if (AppService.GetService<IStockOptionTradeCallerManagerService>().GetTradeCallersCount() == 0)
            {
                return;
            }

            Owner = ownerWindow ?? Application.Current.MainWindow;
            this.Show();
            // 首页 is the default, and for it no navigation happens, so a new window shows the entry
            // its page selected during construction.
            if (settingType != SettingType.首页)
            {
                _settingPage.OpenSet(settingType);
            }
        }

        private void InitView()
        {
            this.FontSize = 13.0;
            DockPanel panelContainer = new DockPanel
            {
                LastChildFill = true
            };

            Grid gridTitle = new Grid
            {
                Height = 28
            };
            gridTitle.MouseLeftButtonDown += GridTitle_MouseLeftButtonDown;

            StackPanel titleContentPanel = new StackPanel()
            {
                Orientation = Orientation.Horizontal
            };

            gridTitle.SetBackgroundKey(BrushKeys.F3);
            // The title grid is docked at the top and the page is added last, so with
            // LastChildFill the page fills the remaining space.
            panelContainer.AddChildFLight(gridTitle, Dock.Top);
            panelContainer.Children.Add(_settingPage);

            _tbkTitle = new TextBlock()
            {
                Text = "股票期权交易设置",
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center
            };
            _tbkTitle.SetForegroundKey(BrushKeys.C1);
            string toolTip = "在同一个本地客户端内，所有交易设置内容对所有实盘和模\n拟交易账号均生效，不会随着交易账户的切换而改变（部分\n期货公司交易账号未支持的除外）。\n\n示例交易终端本着对用户负责的态度，会持续解决产品可能\n存在的缺陷并提升用户体验。如有任何有关产品的疑问和建\n议，欢迎拨打官方400-000-0000热线或者联系在线客服向我们反馈。";
            PrivotecIcon iconQuestion = new PrivotecIcon("Geometry.Question")
            {
                Width = 12,
                Height = 12,
                Margin = new Thickness(5, 0, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                ToolTip = toolTip
            };
            titleContentPanel.Children.Add(_imageIcon);
            titleContentPanel.Children.Add(_tbkTitle);
            titleContentPanel.Children.Add(iconQuestion);

            gridTitle.Children.Add(titleContentPanel);

            // The close button shares the grid cell with the title content and is pushed to the
            // right edge by its alignment.
            this._btnClose.HorizontalAlignment = HorizontalAlignment.Right;
            this._btnClose.Click += this.BtnCancel_Click;
            gridTitle.Children.Add(_btnClose);

            this.Content = panelContainer;
        }
    }
}
