/*
 * Shows a borderless window whose embedded WebBrowser posts login data for a broker account to the
 * futures monitoring center's investor site. The constructor sets the size, owner and Esc
 * handling, then starts the async Init. Init awaits a token for the account from the trade caller
 * service and builds a URL-encoded form body. Only after that await does it navigate, build the
 * caption row and set Content. If the call throws or returns no data, the page is requested with
 * an empty body.
 */
using System.Windows;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.CompositeControl;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Privotec.Sdk;
using System.ComponentModel;
using Jalsavan.Sdk;
using Privotec.Interface;
using Flight.Base;
using System;

namespace Flight.Product
{
    public class CFMMCWindow : TradeWindow
    {
        #region 私有变量

        /// <summary>
        /// Holds the custom caption row above the browser.
        /// </summary>
        private Grid gridMain;
        private FlightSystemButtonGroup SystemBtns;

        #endregion

        #region 构造方法

        /// <summary>
        /// With no parentWindow, the application's main window becomes the owner, so the window
        /// centres on it.
        /// </summary>
        public CFMMCWindow(BrokerAccount account, Window? parentWindow = null)
            : base(false)
        {
            gridMain = new Grid();

            SystemBtns = new FlightSystemButtonGroup()
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Top,
            };

            webBrowser = new System.Windows.Controls.WebBrowser()
            {
                Name = "webBrowser",
                Height = 648,
                Width = 898,
            };

            // The standard caption bar is hidden and replaced by the dock panel built in InitMain.
            HideCaptionBar();

            Owner = parentWindow == null ? Application.Current.MainWindow : parentWindow;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.Height = 680;
            this.Width = 900;

            this.SetShowInTaskbar(false);
            //预处理键盘事件
            this.PreviewKeyDownAction += HotKeyHandle;
            // Init is async void, so the constructor returns before the token call completes.
            // Content and the Loaded and Closing handlers are attached only once it resumes.
            Init(account);

            this.LimitWindowSize();
        }

        #endregion



        #region 事件处理

        /// <summary>
        /// 快捷键处理
        /// </summary>
        private void HotKeyHandle(HotkeyEnum hotkeyEnum, object sender, KeyEventArgs e)
        {
            // Only EscExtension is acted on, and only while the window is visible. After closing,
            // the key is marked handled and the action is forwarded to HotKeyManager.
            if (hotkeyEnum == HotkeyEnum.EscExtension)
            {
                if (!IsVisible)
                {
                    return;
                }
                this.Close();
                e.Handled = true;
                HotKeyManager.SendAction(hotkeyEnum);
            }
        }

        private async void Init(BrokerAccount account)
        {
            string? url = "https://investorservice.cfmmc.com/loginByKey.do";
            string? postData = null;
            try
            {
                //获取中金接口指定账户的交易token
                var result = await AppService.GetService<ITradeCallerService>().GetCFMMCTradingAccountToken(account);
                //保存中金相关登录数据，用于自动登录
                var cfmmcTradingAccount = result?.Data;
                // A null result or null Data leaves postData null, which InitWebBrowser turns into
                // an empty body.
                if (cfmmcTradingAccount != null)
                {
                    // Field values are URL encoded before being joined with '&' and '='.
                    postData = $"companyID={Uri.EscapeDataString(cfmmcTradingAccount.ParticipantID ?? "")}&userid={Uri.EscapeDataString(cfmmcTradingAccount.AccountID ?? "")}&keyid={cfmmcTradingAccount.KeyID}&passwd={Uri.EscapeDataString(cfmmcTradingAccount.Token ?? "")}&pcompinfo=WH";
                }
            }
            catch (Exception)
            {
                // Any failure still opens the login page, just without credentials.
                postData = null;
            }
            //登录中金网站
            InitWebBrowser(url, postData);
            //界面初始化
            InitMain();

            // Assigned after the await, so the window stays empty until the token request
            // finishes.
            this.Content = gridMain;
            this.Loaded += Window_Loaded;
            this.Closing += Window_Closing;

            this.EnableDragging();
        }

        /// <summary>
        /// 初始化界面控件
        /// </summary>
        private void InitMain()
        {
            //gridMain
            gridMain.AddRows(new GridLength(30), new GridLength());

            //dockPanelCaption
            var dockPanelCaption = new DockPanel()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                LastChildFill = false
            };
            dockPanelCaption.SetBackgroundKey(BrushKeys.F3);

            //image
            var image = new System.Windows.Controls.Image()
            {
                Height = 24,
                Width = 24,
                Margin = new Thickness(4, 3, 8, 3),
                Source = CreateIconImageSource()
            };
            dockPanelCaption.AddChildFLight(image, Dock.Left);

            //label
            var label = new Label()
            {
                Content = "中国期货市场监控中心登录",
                FontWeight = FontWeights.ExtraBold,
                Padding = new Thickness(0),
                VerticalAlignment = VerticalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
            };
            label.SetForegroundKey(BrushKeys.DataUnchanged);
            dockPanelCaption.AddChildFLight(label, Dock.Left);

            //systemBtns
            dockPanelCaption.AddChildFLight(SystemBtns, Dock.Right);
            // Only the close button stays visible in the caption.
            SystemBtns.MaximizeButton.Visibility = Visibility.Collapsed;
            SystemBtns.MinimizeButton.Visibility = Visibility.Collapsed;

            //加入panel中
            gridMain.AddChildFLight(dockPanelCaption, 0, 0, 1, 1);
            // The caption goes in the 30-pixel first row and the browser in the second row.
            gridMain.AddChildFLight(webBrowser, 0, 1, 1, 1);
        }

        /// <summary>
        /// 初始化网页
        /// </summary>
        private void InitWebBrowser(string url, string? postData)
        {
            // Falls back to the base login address when the caller passes an empty url.
            if (string.IsNullOrEmpty(url))
            {
                url = "https://investorservice.cfmmc.com/loginByKey.do?";
            }

            var uri = new Uri(url);
            // A null postData becomes a zero-length body. Text is encoded as UTF-8 bytes.
            byte[]? bytes = System.Text.Encoding.UTF8.GetBytes(postData ?? "");
            // Two headers joined by CRLF. The form content type matches the name=value pairs
            // joined by '&' that Init builds.
            var header = string.Format("{0}:{1}\r\n{2}:{3}"
                , "Accept", "*/*"
                , "Content-Type", "application/x-www-form-urlencoded");
            // The null argument is the target frame name. The body bytes and extra headers go with
            // the navigation request.
            webBrowser.Navigate(uri, null, bytes, header);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes so it runs once. It resets the owner to the main window even when a
            // different parentWindow was passed in.
            Loaded -= Window_Loaded;
            Owner = Application.Current.MainWindow;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Content is cleared on closing only when a caption bar exists, which detaches the
            // grid and the browser from the window.
            if (CaptionBar != null)
            {
                Content = null;
            }
        }

        #region 网页操作

        /// <summary>
        /// Created in the constructor and placed into the grid by InitMain.
        /// </summary>
        private System.Windows.Controls.WebBrowser webBrowser;

        #endregion


        #endregion

    }
}
