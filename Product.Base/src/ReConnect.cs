/*
 * Holds one shared network-status window and the last known trade connection state, all in static
 * members. The state is first taken from the futures login state, reset on each trade state change
 * and overwritten by every Process call. QuoteProcess replays it as a quote-triggered call, which
 * a manual close of the window suppresses.
 */
using Privotec.Core;
using Jalsavan.Sdk;

namespace Product.Base
{
    public class ReConnect
    {
        /// <summary>
        /// 全局断网窗口。
        /// </summary>
        private static ReConnectWindow connectWindow;

        /// <summary>
        /// 是否手动关闭窗口
        /// </summary>
        public static bool isManualyClose = false;

        /// <summary>
        /// 当前交易连接状态。
        /// </summary>
        private static bool? currentTradeConnected = null;

        static ReConnect()
        {
            // Runs once, on first use of ReConnect, so the starting state reflects the login state
            // at that moment.
            Reset(FlightCacheHelper.FuturesLoginState);
        }

        private static void Reset(Flight.Base.FlightState state)
        {
            // null means unknown rather than disconnected. Only Login yields true, so a state
            // change never sets false.
            if (state == Flight.Base.FlightState.Login)
            {
                currentTradeConnected = true;
            }
            else
            {
                currentTradeConnected = null;
            }
        }

        /// <summary>
        /// 交易状态改变。
        /// </summary>
        /// <param name="state"></param>
        public static void ChangeTradeState(Flight.Base.FlightState state)
        {
            Reset(state);
        }

        public static void QuoteProcess()
        {
            Process(currentTradeConnected, true);
        }

        public static void QuoteProcessOnlyHideWindow()
        {
            // Does nothing if Process has never created the window.
            if (connectWindow != null)
            {
                connectWindow.ChaqngeUITextState(DataCenter.Current.IsM_hqViceOnlined, currentTradeConnected);
                connectWindow.OnlyHideNetStateWindow();
            }
        }

        public static void Process(bool? tradeConnected, bool isQuote = false)
        {
            // Either branch leaves currentTradeConnected equal to tradeConnected. It is stored
            // before the early returns, so a minimized or suppressed call still records the state.
            currentTradeConnected = tradeConnected != currentTradeConnected ? tradeConnected : currentTradeConnected;
            if (System.Windows.Application.Current.MainWindow.WindowState == System.Windows.WindowState.Minimized)
            {
                return;
            }
            // A manual close blocks only quote-triggered calls; trade calls with isQuote false
            // still show the window.
            if (isManualyClose & isQuote)
            {
                return;
            }
            // Created on the first shown call and reused afterwards, so all callers share one
            // window.
            if (connectWindow == null)
            {
                connectWindow = new ReConnectWindow();
            }
            connectWindow.ChaqngeUITextState(DataCenter.Current.IsM_hqViceOnlined, tradeConnected);
            connectWindow.ShowNetStateWindow();
        }
    }
}
