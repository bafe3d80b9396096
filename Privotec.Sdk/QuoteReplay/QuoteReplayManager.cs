using System.Windows;
using Privotec.Interface.Rpc;

namespace Privotec.Sdk.QuoteReplay
{
    /// <summary>
    /// Quote replay state, per window and for trading. The replay windows that start and stop a
    /// replay are not part of this build, so no window is ever replaying here: every status is
    /// false and trading is never blocked by a replay. Registered by Jalsavan.Sdk's AppService
    /// (by name) as the IQuoteReplayService.
    /// </summary>
    public class QuoteReplayManager : IQuoteReplayService
    {
        private static readonly HashSet<string> ReplayingWindowIds = new HashSet<string>();

        /// <summary>
        /// True while a replay runs in any window, which holds trading back.
        /// </summary>
        public static bool GetReplayStatusByTrade()
        {
            lock (ReplayingWindowIds)
            {
                return ReplayingWindowIds.Count > 0;
            }
        }

        bool IQuoteReplayService.GetReplayStatusByTrade()
        {
            return GetReplayStatusByTrade();
        }

        public static bool GetCurrentWindowReplayStatus(string windowId)
        {
            lock (ReplayingWindowIds)
            {
                return windowId != null && ReplayingWindowIds.Contains(windowId);
            }
        }

        /// <summary>
        /// Tells the user that an action is not available during a replay.
        /// </summary>
        public static void ShowUnsupportedTip(string tip)
        {
            MessageBox.Show(tip);
        }
    }
}
