/*
 * Shows a fixed-size dialog, centred on its owner, that explains the simulated trading rules, with
 * its own title bar in place of the standard caption bar. The constructor sets size and ownership.
 * ShowIntroduceWindow then builds a three-row grid holding the title bar, a scrollable wrapped
 * message and a button bar, with GetTitleBar supplying the logo, title and system buttons.
 * Pressing the acknowledge button closes the window.
 */
using Privotec.CompositeControl;
using Flight.Base;
using System.Windows.Controls;
using System.Windows;
using Privotec.UI;
using Privotec.UI.Controls;
using CefSharp;
using Flight.Sdk;

namespace Flight.Product.Windows
{
    /// <summary>
    /// 模拟交易说明窗口
    /// </summary>
    public class SimulatedTradeIntroduceWindow : TradeWindow
    {
        /// <summary>
        /// Shown in bold in the custom title bar built by GetTitleBar.
        /// </summary>
        static readonly string _windowTitle = "期货通模拟交易说明";

        /// <summary>
        /// Each rule ends with a newline, so the text block starts each rule on its own line at
        /// the 25px line height.
        /// </summary>
        private static readonly string _message = "1，使用期货通模拟交易前需登陆星河账户；\n" +
            "2，模拟交易初始资金为 100 万，模拟银行内有 900 万，可相互转账；\n" +
            "3，模拟交易保证金标准为交易所标准 +3%，手续费标准为交易所标准的 3 倍；\n" +
            "4，交易范围为国内期货所品种，包含上海期货交易所、大连商品交易所、郑州商品交易所、上海能源交易所、中国金融期货交易所的品种；\n" +
           "5，模拟交易暂不支持股票、外汇、期权、外盘股指等；\n" +
           "6，当日收盘以结算价计算后若可用资金为负，系统会在下一交易日开盘后自动强平，先平亏损大的品种，平仓至可用资金为正数后停止平仓；\n";

        /// <summary>
        /// 系统按钮
        /// </summary>
        FlightSystemButtonGroup _systemBtns = new FlightSystemButtonGroup()
        {
            HorizontalAlignment = HorizontalAlignment.Right,
            VerticalAlignment = VerticalAlignment.Top,
        };

        /// <summary>
        /// 主界面的Grid
        /// </summary>
        Grid _gridMain = new Grid();


        /// <summary>
        /// 简单的提示Window
        /// </summary>
        /// <param name="parentWindow">父窗口</param>
        public SimulatedTradeIntroduceWindow(Window parentWindow) : base(isMain: false)
        {
            // 隐藏标题栏
            this.HideCaptionBar();
            // 设置父窗口
            Owner = parentWindow;
            // Fixed 500x330 size; the text block wraps, so longer message lines are reflowed
            // rather than clipped, since horizontal scrolling is disabled.
            Height = 330;
            Width = 500;
            // Hidden from the taskbar and centred on Owner, which is assigned above so that
            // CenterOwner has a window to centre on.
            SetShowInTaskbar(false);
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // The grid is filled before it becomes the window's Content.
            ShowIntroduceWindow();
            Content = _gridMain;
            EnableDragging();
        }


        /// <summary>
        /// 展示模拟交易说明信息
        /// </summary>
        public void ShowIntroduceWindow()
        {

            // Rows are a 30px title, the message filling the rest, and a 30px button bar. Every
            // child spans both equal columns, so each row runs the full width.
            _gridMain.AddRows(new GridLength(30), new GridLength(1, GridUnitType.Star), new GridLength(30));
            _gridMain.AddColumns(new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star));

            // 设置说明窗口上显示的文本信息
            TextBlock txtBlockMessage = new TextBlock()
            {
                Margin = new Thickness(4, 4, 4, 4),
                Text = _message,
                FontSize = 14,
                TextWrapping = TextWrapping.Wrap,
                LineHeight = 25,
            };
            txtBlockMessage.SetForegroundKey(BrushKeys.DataUnchanged);
            // 已了解按钮
            OkButton btnOk = new OkButton()
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                IsDefault = false,
                Content = "已了解",
            };

            // 提示按钮的区域
            Grid gridBotton = new Grid();
            // IsDefault is false, so pressing Enter elsewhere in the window does not activate this
            // button.
            gridBotton.Children.Add(btnOk);
            gridBotton.SetBackgroundKey(BrushKeys.F1);

            // 包裹文本的ScrollView
            var scrollMessage = new ScrollViewer()
            {
                VerticalAlignment = VerticalAlignment.Stretch,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                Content = txtBlockMessage,
            };
            // The vertical scrollbar appears only when the wrapped text overflows the middle row,
            // which is about 270px high: 330 minus the two 30px rows.
            scrollMessage.SetBackgroundKey(BrushKeys.F1);

            // 提示消息的标题栏
            var dockPanelTitle = GetTitleBar();


            // Each part starts at column 0, spans both columns and occupies one row: title,
            // message, then buttons.
            _gridMain.AddChildFLight(dockPanelTitle, 0, 0, 2, 1);
            _gridMain.AddChildFLight(scrollMessage, 0, 1, 2, 1);
            _gridMain.AddChildFLight(gridBotton, 0, 2, 2, 1);

            // 点击【已了解】关闭提示窗口
            btnOk.Click += OKButton_Click;
        }

        /// <summary>
        /// 标题栏，显示LogoIcon、标题和关闭按钮
        /// </summary>
        /// <returns>标题栏</returns>
        private DockPanel GetTitleBar()
        {
            // LastChildFill is off, so the right-docked system buttons, added last, keep their own
            // width instead of stretching across the title area.
            DockPanel dockPanel = new DockPanel()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                LastChildFill = false
            };
            dockPanel.SetBackgroundKey(BrushKeys.F3);
            //Flight Logo
            var iconImg = new Image()
            {
                Height = 24,
                Width = 24,
                Margin = new Thickness(4, 3, 8, 3),
                Source = CreateIconImageSource(),
            };

            // 添加左侧图标
            dockPanel.AddChildFLight(iconImg, Dock.Left);

            Label lblTitle = new Label()
            {
                FontWeight = FontWeights.ExtraBold,
                Padding = new Thickness(0),
                VerticalAlignment = VerticalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                Content =_windowTitle
            };

            // 添加左侧标题
            dockPanel.AddChildFLight(lblTitle, Dock.Left);

            // 添加右侧系统按钮
            dockPanel.AddChildFLight(_systemBtns, Dock.Right);
            // Maximize and minimize are hidden on this fixed-size dialog, which has no taskbar
            // entry.
            _systemBtns.MaximizeButton.Visibility = Visibility.Collapsed;
            _systemBtns.MinimizeButton.Visibility = Visibility.Collapsed;
            return dockPanel;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Closes without setting DialogResult, which this button leaves unset.
            Close();
        }


    }
}
