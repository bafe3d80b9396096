/*
 * Hosts a web page in a captionless, draggable window centred on screen. Both constructors produce
 * a URL and hand it to SetWebData. SetWebData builds a 30-pixel title bar above an embedded
 * browser control and starts navigation. The browser is released when the window closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Privotec.Util;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.CompositeControl;
using Jalsavan.Sdk;

namespace Flight.Product
{
    // 桌面WEB实现
    internal class WebWindow : Privotec.CompositeControl.TradeWindow
    {
        /// <summary>
        /// Created in SetWebData; Window_Closed disposes it and then clears the reference.
        /// </summary>
        private Privotec.CompositeControl.WebIntegration.CefWPFBrowser cefWinformBrowser;
        public WebWindow(string title, string url, int width = 596, int height = 700) : base(false)
        {
            SetWebData(title, url, width, height);
        }
        public WebWindow(string title, UrlType urlType, int width = 596, int height = 700) : base(false)
        {
            // The URL is resolved from the UrlType before the shared setup runs, so both
            // constructors end in the same layout with the same 596 by 700 default size.
            string url = HttpManager.GetReplaceUrl(urlType);
            SetWebData(title, url, width, height);
        }

        private void SetWebData(string title, string url, int width = 596, int height = 700)
        {
            this.HideCaptionBar();
            this.Height = height;
            this.Width = width;
            this.SetShowInTaskbar(true);
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.EnableDragging();

            {
                var dockMain = new DockPanel();
                dockMain.SetBackgroundKey(BrushKeys.T1);
               

                // LastChildFill is off so the button group stays docked at the right edge instead
                // of stretching across whatever space the label leaves.
                var dockTop = new DockPanel() { Height = 30 , LastChildFill = false };
                dockTop.SetBackgroundKey(BrushKeys.F3);
                
                this.Title = title;
                Label lbl = new Label()
                {
                    Content = title,
                    FontWeight = FontWeights.ExtraBold,
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(5, 0, 0, 0),
                };
                dockTop.AddChild(lbl, Dock.Left);
            
                var btnGroup = new FlightSystemButtonGroup();
                dockTop.AddChild(btnGroup, Dock.Right);

                dockMain.AddChild(dockTop, Dock.Top);

                // The browser sits inside a zero-thickness border that is added last with no dock
                // side. With dockMain's default LastChildFill, it takes all the space below the
                // top bar.
                cefWinformBrowser = new Privotec.CompositeControl.WebIntegration.CefWPFBrowser();
                Border border = new Border()
                {
                    BorderThickness = new Thickness(0)
                };
                border.Child = cefWinformBrowser;
                dockMain.Children.Add(border);
               
                this.Content = dockMain;
                // The close handler is attached before navigation starts, so a browser that has
                // begun loading is always disposed when the window closes.
                this.Closed += Window_Closed;
               
                cefWinformBrowser.nagevite(url);
            }
           
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                // Errors during browser teardown are logged locally and to the trade exception log
                // rather than rethrown out of the Closed event.
                cefWinformBrowser?.CefDisposed();
                cefWinformBrowser = null;
            }
            catch(Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "WebWindow.WebWindow_Closed", $"{ex}");
            }
           
        }
        
    }
}
