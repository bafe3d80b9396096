// Stand-in for CefSharp.Wpf's ChromiumWebBrowser: no browser engine. It shows nothing, keeps the
// address or HTML it is given, reports each load as finished (FrameLoadEnd) and runs no script.
using System;
using System.Windows;
using System.Windows.Controls;

namespace CefSharp.Wpf
{
    public class ChromiumWebBrowser : ContentControl, IBrowser, IFrame, IDisposable
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(nameof(Title), typeof(string), typeof(ChromiumWebBrowser),
                new PropertyMetadata(null, (d, e) => ((ChromiumWebBrowser)d).TitleChanged?.Invoke(d, e)));

        public event DependencyPropertyChangedEventHandler TitleChanged;

        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;

        public string Address { get; private set; }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public bool IsBrowserInitialized => !IsDisposed;

        public bool IsDisposed { get; private set; }

        public IFrame MainFrame => this;

        string IFrame.Url => Address;

        public void Load(string url)
        {
            if (IsDisposed) throw new ObjectDisposedException(nameof(ChromiumWebBrowser));
            Address = url;
            Title = url;
            FrameLoadEnd?.Invoke(this, new FrameLoadEndEventArgs(this, this, 200));
        }

        public void LoadHtml(string html)
        {
            if (IsDisposed) throw new ObjectDisposedException(nameof(ChromiumWebBrowser));
            Address = "about:blank";
            FrameLoadEnd?.Invoke(this, new FrameLoadEndEventArgs(this, this, 200));
        }

        public void ExecuteJavaScriptAsync(string code, string scriptUrl = "about:blank", int startLine = 1)
        {
        }

        /// <summary>
        /// Runs a script in the main frame (here: none runs).
        /// </summary>
        public void ExecuteScriptAsync(string script)
        {
            MainFrame.ExecuteJavaScriptAsync(script);
        }

        /// <summary>
        /// The .NET objects the page may call by name.
        /// </summary>
        public IJavascriptObjectRepository JavascriptObjectRepository { get; } = new JavascriptObjectRepository();

        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}
