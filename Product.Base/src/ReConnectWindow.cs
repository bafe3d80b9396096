/*
 * A topmost, borderless popup pinned to the lower-right corner of the work area shows the state of
 * two connections, quote and trade, each with a status text and a spinner. Callers push states
 * through ChaqngeUITextState and then call ShowNetStateWindow, which slides the window in, or
 * OnlyHideNetStateWindow, which never shows it. Once quote is true and trade is not false, a
 * 2-second timer starts; its Elapsed handler starts a fade on the UI thread, and the fade's
 * completion hides the window. The close icon hides the window at once. Closing the window
 * detaches the handlers and stops everything, and Dispose releases the timer.
 */
namespace Product.Base;

using Privotec.UI.Controls;

using Privotec.UI;
using Privotec.Util;

using System;
using System.ComponentModel;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

public class ReConnectWindow : HotKeyWindow, IDisposable
{
    private const double WINDOWHEIGHT = 110;
    private const double WINDOWWIDTH = 340;

    /// <summary>
    /// Row text for true; SetConnectTxt picks this, DISCONNECTSTR for false, or NOTLOGINSTR for
    /// null.
    /// </summary>
    private const string CONNECTSTR = "正常";

    private const string DISCONNECTSTR = "已断开，正在重连";

    private const string NOTLOGINSTR = "未登录";

    private TextBlock _txtTitle;

    private TextBlock _txtFutureQuote;

    private TextBlock _txtFutureTrade;

    private BusyBox _wait1;

    private BusyBox _wait2;

    private Border _borderIconTip;

    private Border _borderMain;

    private System.Timers.Timer _timerHide;

    private Storyboard _storyboardShow;

    private Storyboard _storyboardHide;

    /// <summary>
    /// Makes Dispose(bool) run its cleanup only once, however often Dispose is called.
    /// </summary>
    private bool disposedValue;

    /// <summary>
    /// Set in OnClosing, so ShowNetStateWindow will not re-show a closing window and
    /// StoryboardHide_Completed will not call Hide on it.
    /// </summary>
    private bool _isCloseingWindow;

    /// <summary>
    /// Null means no state; SetConnectTxt shows NOTLOGINSTR for a null value.
    /// </summary>
    public bool? FutureQuoteConnected { get; set; }

    public bool? FutureTradeConnected { get; set; }

    public ReConnectWindow()
    {
        _txtFutureQuote = new TextBlock { Text = "--", FontSize = 12, VerticalAlignment = VerticalAlignment.Center };
        _txtFutureTrade = new TextBlock { Text = "--", FontSize = 12, VerticalAlignment = VerticalAlignment.Center };
        _wait1 = new BusyBox
        {
            Margin = new Thickness(10, 0, 10, 0),
            Width = 20, Height = 24,
            Content = new PrivotecIcon("Wait"),
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            Visibility = Visibility.Collapsed
        };
        _wait2 = new BusyBox
        {
            Margin = new Thickness(10, 0, 10, 0),
            Width = 20, Height = 24,
            Content = new PrivotecIcon("Wait"),
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            Visibility = Visibility.Collapsed
        };
        _borderIconTip = new Border();
        _storyboardShow = new Storyboard();
        _storyboardHide = new Storyboard();

        this.SetResourceReference(FontFamilyProperty, FontKeys.Family);
        this.SetForegroundKey(BrushKeys.C2);
        Background = new SolidColorBrush(Colors.Transparent);
        AllowsTransparency = true;
        WindowStyle = WindowStyle.None;
        Topmost = true;
        ShowInTaskbar = false;
        Width = WINDOWWIDTH;
        Height = WINDOWHEIGHT;
        BorderThickness = new Thickness(0);
        // Keeps a 5-pixel gap from the work area's right and bottom edges; for a 1920-wide area,
        // Left = 1920 - 340 - 5 = 1575.
        Left = SystemParameters.WorkArea.Width - this.Width - 5.0;
        Top = SystemParameters.WorkArea.Height - this.Height - 5.0;

        _borderMain = new Border { BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(8), Opacity = 0.95 };
        _borderMain.SetBorderBrushKey(BrushKeys.L2);
        _borderMain.SetBackgroundKey(BrushKeys.F1);

        PrivotecIcon btnClose = new PrivotecIcon("GeometryGroup.CloseBtn") { Width = 16, Height = 16, Padding = new Thickness(2), Margin = new Thickness(10) };

        _borderIconTip = new Border
        {
            Width = 24,
            Height = 24,
            BorderThickness = new Thickness(0),
            Margin = new Thickness(24, 20, 0, 0),
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Top,
        };

        var _mainGrid = new Grid { };
        _mainGrid.Children.Add(_borderIconTip);
        _mainGrid.Children.Add(btnClose);
        btnClose.HorizontalAlignment = HorizontalAlignment.Right;
        btnClose.VerticalAlignment = VerticalAlignment.Top;

        btnClose.MouseDown += IconClose_MouseDown;

        ResizeMode = ResizeMode.NoResize;

        var _stackPanelContent = new StackPanel { VerticalAlignment = VerticalAlignment.Top, Margin = new Thickness(64, 20, 16, 0) };

        _mainGrid.Children.Add(_stackPanelContent);
        _txtTitle = new TextBlock
        {
            Text = "网络中断，请检查网络状况",
            VerticalAlignment = VerticalAlignment.Top,
            FontSize = 16,
            FontWeight = FontWeights.Heavy,
            Height = 25,
        };
        _txtTitle.SetForegroundKey(BrushKeys.C1);

        var _stackPanelContent1 = new StackPanel { Orientation = Orientation.Horizontal, Height = 26 };
        _stackPanelContent1.Children.Add(new TextBlock
        {
            Text = "期货、期权行情",
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(0, 0, 12, 0),
            FontSize = 14,
        });
        _stackPanelContent1.Children.Add(_txtFutureQuote);
        _stackPanelContent1.Children.Add(_wait1);

        var _stackPanelContent2 = new StackPanel { Orientation = Orientation.Horizontal, Height = 26 };
        _stackPanelContent2.Children.Add(new TextBlock
        {
            Text = "期货、期权交易",
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(0, 0, 12, 0),
            FontSize = 14,
        });
        _stackPanelContent2.Children.Add(_txtFutureTrade);
        _stackPanelContent2.Children.Add(_wait2);

        _stackPanelContent.Children.Add(_txtTitle);
        _stackPanelContent.Children.Add(_stackPanelContent1);
        _stackPanelContent.Children.Add(_stackPanelContent2);

        _borderMain.Child = _mainGrid;
        Content = _borderMain;
        InitStoryBoard();

        // Not started here. Elapsed fires on a thread-pool thread 2000 ms after ShowNetStateWindow
        // or OnlyHideNetStateWindow starts the timer.
        _timerHide = new System.Timers.Timer(2000);
        _timerHide.Elapsed += TimerHide_Elapsed;
    }

    private void InitStoryBoard()
    {
        _borderMain.RenderTransform = new TranslateTransform();
        // Slides the border from X = 340 (the window width, fully off the right edge) to 0 in 500
        // ms; HoldEnd keeps it at 0 afterwards.
        var animationShow = new DoubleAnimation(340, 0, new Duration(new TimeSpan(0, 0, 0, 0, 500)));
        _borderMain.RenderTransform = new TranslateTransform();
        _storyboardShow.Children.Add(animationShow);
        Storyboard.SetTarget(animationShow, _borderMain);
        Storyboard.SetTargetProperty(animationShow, new PropertyPath("RenderTransform.(TranslateTransform.X)"));
        _storyboardShow.FillBehavior = FillBehavior.HoldEnd;

        // Fades the whole window's Opacity from 0.95 to 0 over one second. HoldEnd keeps it at 0
        // until the storyboard is stopped, and Completed then hides the window.
        var animationHide = new DoubleAnimation(0.95, 0, new Duration(new TimeSpan(0, 0, 0, 0, 1000)));
        _storyboardHide.Children.Add(animationHide);
        Storyboard.SetTarget(animationHide, this);
        Storyboard.SetTargetProperty(animationHide, new PropertyPath(OpacityProperty));
        _storyboardHide.Completed += StoryboardHide_Completed;
        _storyboardHide.FillBehavior = FillBehavior.HoldEnd;
    }

    public void ShowNetStateWindow()
    {
        if (_isCloseingWindow)
        {
            return;
        }

        if (!IsVisible)
        {
            // Stopping the fade first removes its held Opacity of 0, so a window hidden after a
            // fade appears again when shown.
            _storyboardHide.Stop();
            Show();
            _storyboardShow.Begin();
        }

        // Quote must be true, while trade may be true or null. For example, quote true with trade
        // null arms the timer, but quote true with trade false keeps the window up and cancels any
        // running fade.
        if (FutureQuoteConnected == true && FutureTradeConnected != false)
        {
            _timerHide.Start();
        }
        else
        {
            _timerHide.Stop();
            // Stopping a fade part-way also restores the window's opacity, so a new disconnect
            // during the fade leaves the window fully visible.
            _storyboardHide.Stop();
        }
    }

    /// <summary>
    /// 如果显示并且后台两个都全部连上了，则消失掉
    /// </summary>
    public void OnlyHideNetStateWindow()
    {
        // Only starts the auto-hide for a window already shown; a hidden window stays hidden.
        if (!IsVisible)
        {
            return;
        }

        if (FutureQuoteConnected == true && FutureTradeConnected != false)
        {
            _timerHide.Start();
        }
    }

    private void TimerHide_Elapsed(object sender, ElapsedEventArgs e)
    {
        // Stopping here makes each Start fire once. Elapsed runs off the UI thread, so the
        // storyboard is started through the Dispatcher.
        _timerHide.Stop();
        base.Dispatcher.InvokeAsync(() =>
        {
            _storyboardHide.Begin();
        });
    }

    private void StoryboardHide_Completed(object sender, EventArgs e)
    {
        if (_isCloseingWindow)
        {
            return;
        }

        // Runs only once the fade has fully completed and the window is not closing.
        Hide();
    }

    private void IconClose_MouseDown(object sender, MouseButtonEventArgs e)
    {
        Hide();
        // Hides at once with no fade and records the manual close in ReConnect.isManualyClose.
        ReConnect.isManualyClose = true;
    }

    /// <summary>
    /// Icon and title are chosen from the stored properties, not the arguments. A null quote
    /// argument leaves FutureQuoteConnected unchanged, so after quote true, a call with (null,
    /// true) still shows the success icon.
    /// </summary>
    public void ChaqngeUITextState(bool? futQuoteConnected, bool? futureTradeConnected)
    {
        SetFutureQuote(futQuoteConnected);
        SetFutureTrade(futureTradeConnected);

        if (FutureQuoteConnected == true && FutureTradeConnected != false)
        {
            _borderIconTip.Child = new PrivotecIcon("GeometryGroup.TradeSuccess", BrushKeys.DataFall, BrushKeys.DataFall) { Width = 24, Height = 24 };
            _txtTitle.Text = "网络已重新连接";
        }
        else
        {
            _borderIconTip.Child = new PrivotecIcon("GeometryGroup.TradeFail", BrushKeys.DataRise, BrushKeys.DataRise) { Width = 24, Height = 24 };
            _txtTitle.Text = "网络中断，请检查网络状况";
        }
    }

    private void SetFutureQuote(bool? isNormal)
    {
        // A null quote state is ignored: the property, the text and the spinner keep their
        // previous values.
        if (!isNormal.HasValue)
        {
            return;
        }
        FutureQuoteConnected = isNormal;
        SetConnectTxt(_txtFutureQuote, isNormal);

        // The spinner shows only while the row is disconnected (false); true and null both
        // collapse it.
        _wait1.Visibility = isNormal == false ? Visibility.Visible : Visibility.Collapsed;
    }

    private void SetFutureTrade(bool? isNormal)
    {
        // Unlike the quote row, null is stored here and shown as NOTLOGINSTR, which still counts
        // as connected enough for auto-hide.
        FutureTradeConnected = isNormal;
        SetConnectTxt(_txtFutureTrade, isNormal);
        _wait2.Visibility = isNormal == false ? Visibility.Visible : Visibility.Collapsed;
    }

    /// <summary>
    /// Maps the three states to text and brush: true gives CONNECTSTR with DataFall, false gives
    /// DISCONNECTSTR with DataRise, and null gives NOTLOGINSTR with C2.
    /// </summary>
    private void SetConnectTxt(TextBlock text, bool? isNormal)
    {
        if (isNormal == true)
        {
            text.Text = CONNECTSTR;
            text.SetForegroundKey(BrushKeys.DataFall);
        }
        else if (isNormal == false)
        {
            text.Text = DISCONNECTSTR;
            text.SetForegroundKey(BrushKeys.DataRise);
        }
        else
        {
            text.Text = NOTLOGINSTR;
            text.SetForegroundKey(BrushKeys.C2);
        }
    }

    protected override void OnClosing(CancelEventArgs e)
    {
        // Raised before the handlers are removed, so a fade completing or a timer tick already
        // queued during closing still sees the flag.
        _isCloseingWindow = true;

        _storyboardHide.Completed -= StoryboardHide_Completed;

        _storyboardHide.Stop();
        _storyboardShow.Stop();

        if (_timerHide != null)
        {
            // Detaches first so no further Elapsed can queue a fade on a closed window; the timer
            // object itself is released only in Dispose.
            _timerHide.Elapsed -= TimerHide_Elapsed;
            _timerHide.Stop();
        }

        base.OnClosing(e);

        // Logs every close through the quote logger at error level.
        LogHelper.Quote.LogError($"ReConnectWindow OnClosing Event Rise!");
    }

    /// <summary>
    /// Only the timer is disposed; storyboards and event handlers are left to OnClosing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            if (disposing)
            {
                _timerHide?.Dispose();
            }

            disposedValue = true;
        }
    }

    // 不更改此代码。请将清理代码放入“Dispose(bool disposing)”中。
    public void Dispose()
    {
        // 不要更改此代码。请将清理代码放入“Dispose(bool disposing)”中。
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}
