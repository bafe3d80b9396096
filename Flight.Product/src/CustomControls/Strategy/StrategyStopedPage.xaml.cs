/*
 * Shows the summary after a grid strategy stops: the stop mode, running time, trade count and
 * closed profit. When a position remains, it also shows the symbol, size and a floating profit
 * that is recalculated from live quotes. The constructor fills the labels through
 * DisplayRunningInfo. With a position and autoClose, it also starts a one-second countdown that
 * raises Close(true) at zero. The buttons raise Close(true), Close(false) or QryTradeInfo. The
 * host must call Dispose to stop the timer and unsubscribe from QuoteManager quotes.
 */
using Flight.Base;
using Flight.Quote;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.Util;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Jalsavan.Sdk;

namespace Flight.Product.CustomControls.Strategy
{
    using System.Timers;

    /// <summary>
    /// StrategyStopedPage.xaml 的交互逻辑
    /// </summary>
    public partial class StrategyStopedPage : StackPanel, IDisposable
    {
        /// <summary>
        /// The argument is true from btnClose or when the countdown expires, and false from
        /// btnCancel or btnOK.
        /// </summary>
        public event Action<bool> Close;

        public event Action QryTradeInfo;

        private Timer _timer = null;

        private PositionInfo _position = null;

        private VarietyInfo _variety = null;

        /// <summary>
        /// Seconds left in the countdown. It is decremented on each timer tick and shown in
        /// btnClose's caption.
        /// </summary>
        private int interval = 15;

        public StrategyStopedPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor so the XAML controls exist before
        /// DisplayRunningInfo writes to them. The countdown is only started when there is a
        /// position and autoClose is set.
        /// </summary>
        public StrategyStopedPage(string message, string stopStrategyMode, StrategyRunningInfo runningInfo,
            PositionInfo position, bool autoClose = false) : this()
        {
            DisplayRunningInfo(message, stopStrategyMode, runningInfo, position);

            if (position != null)
            {
                if (autoClose)
                {
                    btnClose.Content = $"全部平仓({interval}s)";
                    // System.Timers.Timer raises Elapsed on a thread-pool thread, so Timer_Elapsed
                    // routes every UI change through the Dispatcher.
                    _timer = new Timer(1000);
                    _timer.Elapsed += Timer_Elapsed;
                    _timer.Enabled = true;
                }
            }

            this.Loaded += StrategyStopedPage_Loaded;
        }

        private void DisplayRunningInfo(string message, string stopStrategyMode, StrategyRunningInfo runningInfo,
            PositionInfo position)
        {
            // Any stop mode other than the Normal description gets a small icon before the
            // message.
            if (stopStrategyMode != StopStrategyMode.Normal.GetDescription())
            {
                PrivotecIcon icon = new PrivotecIcon("GeometryGroup.SysSetting.About", BrushKeys.Gold7, BrushKeys.Gold7);
                icon.SizePattern = IconSizePattern.Tiny;
                gridIcon.Children.Add(icon);
                gridIcon.Visibility = Visibility.Visible;
            }

            txtMessage.Text = message;
            // Messages longer than 40 characters also carry their full text as a tooltip.
            if (message.Length > 40)
            {
                txtMessage.ToolTip = message;
            }

            if (runningInfo is not null)
            {
                // Only the Hours component (0–23) is used, so a run of 1 day 2 h 3 min 4 s shows
                // as 02:03:04.
                string hour = runningInfo.RunningTime.Hours.ToString().PadLeft(2, '0');
                string minutes = runningInfo.RunningTime.Minutes.ToString().PadLeft(2, '0');
                string seconds = runningInfo.RunningTime.Seconds.ToString().PadLeft(2, '0');
                lblRunningTime.Content = string.Format($"{hour}:{minutes}:{seconds}");

                lblTradeCount.Content = runningInfo.TradeCount;

                // The int cast truncates toward zero, so -12.7 shows as -12. The colour is still
                // picked from the unrounded value.
                lblProfitAmount.Content = (int)runningInfo.ProfitInfo.CloseProfit;
                lblProfitAmount.SetForegroundKey(GetBrushKey(runningInfo.ProfitInfo.CloseProfit));

                lblProfitUnit.Content = Math.Round(runningInfo.ProfitInfo.CloseProfitUnit, 2);
                lblProfitUnit.SetForegroundKey(GetBrushKey(runningInfo.ProfitInfo.CloseProfitUnit));
            }

            lblStopMode.Content = stopStrategyMode;

            if (position is not null)
            {
                _position = position;
                lblSymbol.Content = position.Symbol;
                lblPosition.Content = position.Position;
                lblPositionProfit.Content = (int)position.DropIncomeFloat;
                lblPositionProfit.SetForegroundKey(GetBrushKey(position.DropIncomeFloat));

                // If the variety code is not found, _variety stays null. The quote subscription
                // made here is the one that Dispose removes, and it does so only when _position is
                // set.
                Code_F code_F = new Code_F(_position.Symbol);
                VarietyManager.VarietyInfos.TryGetValue(code_F.GetVarietyCode(), out _variety);
                QuoteManager.Instance.ReadyDataed += Instance_ReadyDataed;
            }
            else
            {
                // With no position there is nothing to close, so the cancel and close buttons are
                // hidden and only OK remains.
                txtCloseProfit.Text = "累计平仓盈亏";
                btnCancel.Visibility = Visibility.Hidden;
                btnClose.Visibility = Visibility.Hidden;
                btnOK.Visibility = Visibility.Visible;
            }
        }

        public void VisibleTradeButton()
        {
            btnQryTrade.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Runs for every quote and ignores symbols other than the position's. Example: open
        /// average 100, last 103, position 2, coefficient 10 gives 60. For PosSide.BuyClose that
        /// becomes -60. An open average of 0 gives 0.
        /// </summary>
        private void Instance_ReadyDataed(string symbol, QuoteInfo quote)
        {
            if (_position is null || _position.Symbol != symbol)
            {
                return;
            }

            double profitFloat = _position.OpenAvgPrice == 0 ? 0 :
                (quote.LastPrice - _position.OpenAvgPrice) * _position.Position *
                VarietyManager.GetTradeCoefficient(new Code_F(_position.Symbol));
            if (_position.PosSide == PosSide.BuyClose)
                profitFloat *= -1;

            // InvokeAsync queues the label update on the control's dispatcher thread.
            this.Dispatcher.InvokeAsync(() =>
            {
                lblPositionProfit.Content = ((int)profitFloat).ToString();
                lblPositionProfit.SetForegroundKey(GetBrushKey(profitFloat));
            });
        }

        /// <summary>
        /// Maps the sign of a value to a brush key: rise above zero, fall below zero, unchanged at
        /// exactly zero.
        /// </summary>
        private string GetBrushKey(double price)
        {
            if (price > 0)
            {
                return BrushKeys.DataRise;
            }
            else if (price < 0)
            {
                return BrushKeys.DataFall;
            }

            return BrushKeys.DataUnchanged;
        }

        private void StrategyStopedPage_Loaded(object sender, RoutedEventArgs e)
        {
            // The width is set once, at load, leaving 60 units for the icon and margins.
            txtMessage.Width = ActualWidth - 60;
        }

        /// <summary>
        /// Starting from 15, the fifteenth tick brings interval to 0. That tick disposes the timer
        /// and raises Close(true) on the dispatcher thread.
        /// </summary>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            interval--;
            this.Dispatcher.InvokeAsync(() => { btnClose.Content = $"全部平仓({interval}s)"; });
            if (interval == 0)
            {
                DisposeTimer();
                this.Dispatcher.InvokeAsync(() => { Close?.Invoke(true); });
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            DisposeTimer();
            Close?.Invoke(true);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DisposeTimer();
            Close?.Invoke(false);
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Close?.Invoke(false);
        }

        private void DisposeTimer()
        {
            // The Enabled check makes repeated calls harmless, because after the first call
            // Enabled is false.
            if (_timer != null && _timer.Enabled)
            {
                _timer.Enabled = false;
                _timer.Dispose();
            }
        }

        /// <summary>
        /// Must be called by the host when the page goes away; otherwise the quote handler keeps
        /// the page referenced and keeps updating it.
        /// </summary>
        public void Dispose()
        {
            DisposeTimer();
            if (_position != null)
            {
                QuoteManager.Instance.ReadyDataed -= Instance_ReadyDataed;
            }
        }

        private void btnQryTrade_Click(object sender, RoutedEventArgs e)
        {
            QryTradeInfo?.Invoke();
        }
    }
}
