using System.Windows;
using Privotec.Core;
using Privotec.Core.Data;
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

        public delegate void ReplayCallBackEvent(QuoteReplayDataModel data);

        public delegate void ReplayDataRequestCallback(long handleId, QuoteReplayDataModel data);

        /// <summary>The period of a replayed intraday trend.</summary>
        public static Period TrendPeriod => Periods.trend;

        private static readonly Dictionary<string, long> ReplayHandles = new Dictionary<string, long>();
        private static readonly Dictionary<string, ReplayCallBackEvent> PushEvents = new Dictionary<string, ReplayCallBackEvent>();
        private static readonly Dictionary<string, ReplayDataRequestCallback> RequestEvents = new Dictionary<string, ReplayDataRequestCallback>();

        /// <summary>The ids of the windows that replay now.</summary>
        public static List<string> GetAllReplayWindowIds()
        {
            lock (ReplayingWindowIds)
            {
                return ReplayingWindowIds.ToList();
            }
        }

        /// <summary>The replay handle of a window; 0 when it does not replay.</summary>
        public static long GetCurrentWindowReplayHandle(string windowId)
        {
            lock (ReplayingWindowIds)
            {
                return windowId != null && ReplayHandles.TryGetValue(windowId, out long handle) ? handle : 0;
            }
        }

        public static void SubscribeQuoteReplayDataPushEvent(string windowId, ReplayCallBackEvent callback)
        {
            lock (ReplayingWindowIds)
            {
                PushEvents.TryGetValue(windowId, out var events);
                PushEvents[windowId] = events + callback;
            }
        }

        public static void UnsubscribeQuoteReplayDataPushEvent(string windowId, ReplayCallBackEvent callback)
        {
            lock (ReplayingWindowIds)
            {
                if (PushEvents.TryGetValue(windowId, out var events))
                    PushEvents[windowId] = events - callback;
            }
        }

        public static void SubscribeQuoteReplayDataRequestEvent(string windowId, ReplayDataRequestCallback callback)
        {
            lock (ReplayingWindowIds)
            {
                RequestEvents.TryGetValue(windowId, out var events);
                RequestEvents[windowId] = events + callback;
            }
        }

        public static void UnsubscribeQuoteReplayDataRequestEvent(string windowId, ReplayDataRequestCallback callback)
        {
            lock (ReplayingWindowIds)
            {
                if (RequestEvents.TryGetValue(windowId, out var events))
                    RequestEvents[windowId] = events - callback;
            }
        }

        /// <summary>A replayed record (field id to value) as quote fields and values.</summary>
        public static Dictionary<QuoteField, FieldValue> ConvertToQuoteDictionary(Dictionary<int, object> pack)
        {
            var result = new Dictionary<QuoteField, FieldValue>();
            foreach (var item in pack)
                result[DataModelConstants.GetQuoteField((uint)item.Key, 1)] = new FieldValue(item.Value);
            return result;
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
