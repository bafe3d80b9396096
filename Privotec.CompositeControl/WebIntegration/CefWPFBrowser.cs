using System;
using System.IO;
using System.Windows.Controls;
using CefSharp.Wpf;

namespace Privotec.CompositeControl.WebIntegration
{
    /// <summary>
    /// The web page control of the platform's windows: a Chromium browser, windowed (HWND) when the
    /// compatibility mode file users\cefhwnd.txt exists, offscreen otherwise.
    /// </summary>
    public class CefWPFBrowser : UserControl
    {
        private static readonly Lazy<bool> useHwnd = new Lazy<bool>(() =>
            File.Exists(AppDomain.CurrentDomain.BaseDirectory + "users\\cefhwnd.txt"));

        private string url;

        public CefWPFBrowser(params DispatchType[] dispatchTypes)
        {
            DispatchTypes = dispatchTypes;
            if (UseHwnd)
            {
                CefWebBrowserHwnd = new ChromiumWebBrowser();
                Content = CefWebBrowserHwnd;
            }
            else
            {
                CefWebBrowser = new ChromiumWebBrowser();
                Content = CefWebBrowser;
            }
        }

        /// <summary>
        /// True when the browser is windowed (the compatibility mode).
        /// </summary>
        public static bool UseHwnd => useHwnd.Value;

        public event WebControlCallHandler WebControlCallEvent;

        public DispatchType[] DispatchTypes { get; }

        public ChromiumWebBrowser CefWebBrowser { get; }

        public ChromiumWebBrowser CefWebBrowserHwnd { get; }

        private ChromiumWebBrowser Browser => CefWebBrowserHwnd ?? CefWebBrowser;

        /// <summary>
        /// The page shown; setting it navigates there.
        /// </summary>
        public string Url
        {
            get => url;
            set => nagevite(value);
        }

        public void nagevite(string url)
        {
            this.url = url;
            if (!string.IsNullOrEmpty(url))
            {
                Browser.Load(url);
            }
        }

        public void loadHtml(string html)
        {
            Browser.LoadHtml(html);
        }

        public void CefDisposed()
        {
            Browser.Dispose();
        }
    }
}
