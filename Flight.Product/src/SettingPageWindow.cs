/*
 * Hosts SettingPageWidget in a centred 600 by 560 trade window that has no standard caption bar
 * and draws its own draggable title row with an icon, a help tooltip and a close button.
 * SetAccount must be called first, because it builds the settings widget for the given account and
 * then lays out the window content around it. GotoPage then shows the window, owned by the main
 * window, and for any value other than eBasic forwards the requested page to the widget.
 */
using Flight.Base;
using Flight.Product.Controls;
using Flight.Product.SettingPage;
using Flight.TradeCenter;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Jalsavan.Sdk;
using Orientation = System.Windows.Controls.Orientation;

namespace Flight.Product
{
    public class SettingPageWindow : TradeWindow, IAccountSettable, ITradeSettingsWindowRoute
    {
        TextBlock _tbkTitle;
        FlightSystemButton _btnClose = new FlightSystemButton
        {
            ButtonType = FlightSystemButtonType.Close
        };
        Image _imageIcon = new Image
        {
            Width = 24,
            Height = 24,
            Margin = new Thickness(4, 0, 4, 0),
            Source = WindowCaptionBar.CreateIconImageSource()
        };
        SettingPageWidget _settingPage;

        /// <summary>
        /// Escape closes the window; the standard caption bar and the max/min buttons are hidden,
        /// and InitView supplies the title row instead.
        /// </summary>
        public SettingPageWindow() : base(false)
        {
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.Height = 560;
            this.Width = 600;
            this.SetTitleContent("交易设置");
            this.Title = "交易设置";
            this.EnableEscapeQuit();
            this.HideMaxAndMinBtn();
            this.HideCaptionBar();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Lets the window be dragged by the custom title row; DragMove is called only while the
        /// left button is down.
        /// </summary>
        private void GridTitle_MouseLeftButtonDown(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        public void GotoPage(SettingType settingType = SettingType.eBasic)
        {
            // With no trade callers, the call returns before the window is shown.
            if (AppService.GetService<ITradeCallerManagerService>().GetTradeCallersCount() == 0)
                return;

            Owner = Application.Current.MainWindow;
            Show();

            // eBasic, the default, only shows the window and keeps the current selection, which
            // starts on the general page.
            if (settingType != SettingType.eBasic)
                _settingPage.OpenSet(settingType);
        }

        /// <summary>
        /// Depends on _settingPage having been set by SetAccount.
        /// </summary>
        private void InitView()
        {
            FontSize = 13;
            DockPanel dockPanelContent = new DockPanel { LastChildFill = true };

            var gridTitle = new Grid { Height = 28 };
            gridTitle.MouseLeftButtonDown += GridTitle_MouseLeftButtonDown;
            StackPanel spTitle = new StackPanel { Orientation = Orientation.Horizontal };

            gridTitle.SetBackgroundKey(BrushKeys.F3);
            dockPanelContent.AddChildFLight(gridTitle, Dock.Top);
            // Added after the title, so as the last child it fills the rest of the dock panel.
            dockPanelContent.Children.Add(_settingPage);

            _tbkTitle = new TextBlock
            {
                Text = "交易设置",
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center
            };
            _tbkTitle.SetForegroundKey(BrushKeys.C1);

            // 提示图标
            PrivotecIcon icoQuestion = new PrivotecIcon("GeometryGroup.Question")
            {
                Width = 12,
                Height = 12,
                Margin = new Thickness(5, 0, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
            };
            (_imageIcon.Parent as Panel)?.Children.Remove(_imageIcon);
            // The icon and close button are fields reused on every InitView run, so each is first
            // detached from any panel it joined earlier, since a WPF element may have only one
            // parent.
            spTitle.Children.Add(_imageIcon);
            spTitle.Children.Add(_tbkTitle);
            spTitle.Children.Add(icoQuestion);
            gridTitle.Children.Add(spTitle);
            (_btnClose.Parent as Panel)?.Children.Remove(_btnClose);
            _btnClose.HorizontalAlignment = HorizontalAlignment.Right;
            // Unsubscribing first keeps a single Click handler even when SetAccount runs InitView
            // more than once.
            _btnClose.Click -= BtnCancel_Click;
            _btnClose.Click += BtnCancel_Click;
            gridTitle.Children.Add(_btnClose);
            // The help text has explicit line breaks, so the tooltip breaks at those points.
            var tips = "在同一个本地客户端内，所有交易设置内容对所有实盘和模\n拟交易账号均生效，不会随着交易账户的切换而改变（部分\n期货公司交易账号未支持的除外）。\n\n星河交易端本着对用户负责的态度，会持续解决产品可能\n存在的缺陷并提升用户体验。如有任何有关产品的疑问和建\n议，欢迎拨打官方000000热线或者联系在线客服向我们反馈。";
            icoQuestion.ToolTip = tips;
            this.Content = dockPanelContent;
        }

        public void SetAccount(BrokerAccount brokerAccount)
        {
            // Each call builds a fresh widget for the account and rebuilds the whole window
            // content.
            _settingPage = new SettingPageWidget(brokerAccount);
            InitView();
        }
    }
}
