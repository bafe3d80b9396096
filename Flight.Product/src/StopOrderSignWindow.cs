/*
 * Hosts a risk-assessment web page in an embedded CefSharp browser inside a borderless dialog, and
 * registers a script-callable object named external so the page can report its result. Init clears
 * the shared result and navigates to the page. When the page calls SendQuestion, the parsed answer
 * is stored in StopOrderSignWindow.H5Info, the closing prompt is switched off, and the window
 * closes with DialogResult true. A close started by the user asks for confirmation instead, and
 * Closed disposes the browser.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using CefSharp;
using Flight.Base;
using Privotec.CompositeControl;
using Privotec.CompositeControl.WebIntegration;
using Privotec.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.UI.StandardWindows;
using Privotec.Util;

namespace Flight.Product
{
    public class StopOrderSignWindow : TradeWindow
    {
        private FlightSystemButtonGroup SystemBtns = new FlightSystemButtonGroup() { HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Top };
        private CefWPFBrowser cefWinformBrowser;
        /// <summary>
        /// Static, so the latest answer is shared by all instances and stays readable after the
        /// window closes. Init resets it to null.
        /// </summary>
        public static StopOrderH5Info H5Info;
        /// <summary>
        /// While true, Closing asks the user before letting the window close. SendQuestion sets it
        /// to false.
        /// </summary>
        public bool IsShowCloseingTip = true;
        public StopOrderSignWindow(Window parentWin)
            : base(false)
        {
            HideCaptionBar();
            this.Owner = parentWin;
            this.Title = "条件单测评";
            this.Height = 730;
            this.Width = 900;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;




            var grid = new Grid();
            // Two rows: a fixed 30-pixel title bar and the browser filling the rest.
            grid.AddRows(new GridLength(30), new GridLength());

            var titleBar = new DockPanel
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                LastChildFill = false,
            };
            titleBar.SetBackgroundKey(BrushKeys.F1);

            var logo = new Image
            {
                Height = 24,
                Width = 24,
                Margin = new Thickness(4, 3, 8, 3),
                Source = CreateIconImageSource()
            };

            titleBar.AddChildFLight(logo, Dock.Left);

            var label = new Label
            {
                FontWeight = FontWeights.ExtraBold,
                Padding = new Thickness(0),
                VerticalAlignment = VerticalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
            };

            titleBar.AddChildFLight(label, Dock.Left);

            titleBar.AddChildFLight(SystemBtns, Dock.Right);
            // Only the close button of the group stays visible.
            SystemBtns.MaximizeButton.Visibility = Visibility.Collapsed;
            SystemBtns.MinimizeButton.Visibility = Visibility.Collapsed;







            cefWinformBrowser = new CefWPFBrowser();
            // Existing bindings are removed before the bridge object is registered under the name
            // external, which is the name the page script calls.
            cefWinformBrowser.CefWebBrowser.JavascriptObjectRepository.UnRegisterAll();
            cefWinformBrowser.CefWebBrowser.JavascriptObjectRepository.Register("external", new StopOrderH5(this), new BindingOptions());

            grid.AddChildFLight(titleBar, 0, 0);
            grid.AddChildFLight(cefWinformBrowser, 0, 1);
            Content = grid;
            this.EnableDragging();
            this.Closed += StopOrderSignWindow_Closed;
            this.Closing += StopOrderSignWindow_Closing;
            this.LimitWindowSize();
            this.SizeChanged += StopOrderSignWindow_SizeChanged;
        }

        /// <summary>
        /// Shows a three-button dialog. Only the primary choice lets the window close, and it sets
        /// DialogResult to true; any other choice cancels the close.
        /// </summary>
        private void StopOrderSignWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (IsShowCloseingTip)
            {
                var reslut = DialogWindowShow.Show("风险测评通过才能使用条件单功能", "完成测评", "继续测评", "退出", null, null, true);
                if (reslut != StandardDialogResult.PrimaryChosen)
                {
                    e.Cancel = true;
                    return;
                }
                DialogResult = true;
            }
        }

        /// <summary>
        /// Failures while disposing the browser are logged rather than rethrown, since the window
        /// is already closed.
        /// </summary>
        private void StopOrderSignWindow_Closed(object sender, EventArgs e)
        {
            try
            {
                this.cefWinformBrowser?.CefDisposed();
                this.cefWinformBrowser = null;
            }
            catch(Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "StopOrderSignWindow.StopOrderSignWindow_Closed", ex.ToString());
            }
        }

        /// <summary>
        /// Fits the browser to the window minus 32 pixels of height and 2 of width; for example,
        /// 730×900 gives 698×898. A non-positive result leaves that dimension unchanged.
        /// </summary>
        private void StopOrderSignWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var height = ActualHeight - 32;
            var width = ActualWidth - 2;
            if (height > 0)
            {
                cefWinformBrowser.Height = height;
            }
            if (width > 0)
            {
                cefWinformBrowser.Width = width;
            }
        }

        /// <summary>
        /// Clearing H5Info first means a null value afterwards shows that the page has not reported
        /// yet. A null or empty url falls back to the default assessment page, and a new ResultInfo
        /// is returned each time.
        /// </summary>
        public ResultInfo Init(string url = "")
        {
            H5Info = null;
            url = string.IsNullOrEmpty(url) ? "https://assessment.example/futures/riskagreement/index.html#showButton=true&type=pc" : url;
            cefWinformBrowser.nagevite(url);
            return new ResultInfo();
        }
    }

    /// <summary>
    /// Bridge object the page script calls through the external binding. It holds the window so
    /// that it can close it.
    /// </summary>
    [ComVisible(true)]
    public class StopOrderH5
    {
        private StopOrderSignWindow window;
        public StopOrderH5(StopOrderSignWindow window)
        {
            this.window = window;
        }
        /// <summary>
        /// Receives a JSON string from the page and parses it into H5Info. It switches off the
        /// close prompt so Closing does not ask, then queues the DialogResult assignment and Close
        /// on the application dispatcher.
        /// </summary>
        public void SendQuestion(string message)
        {
            StopOrderSignWindow.H5Info = Privotec.Util.JsonParser.Instanse.DeserializeToStr<StopOrderH5Info>(message);
            window.IsShowCloseingTip = false;
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                window.DialogResult = true;
                window.Close();
            });
        }
    }
    /// <summary>
    /// Shape of the JSON the page sends; the lowercase property names match its keys.
    /// </summary>
    public class StopOrderH5Info
    {
        public int intervaltime { get; set; }
        public string answer { get; set; }
    }
}
