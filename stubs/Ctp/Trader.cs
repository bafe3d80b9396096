// Stand-in for the CTP managed trading API (Ctp.Core): Trader, the session with one trading
// front. Requests return 0 when sent; their answers arrive later on a pool thread, in the order
// a CTP front sends them. The broker's work is done in memory by CtpBroker.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Ctp.Core
{
    public partial class Trader
    {
        private readonly List<string> fronts = new List<string>();
        private readonly object postLock = new object();
        private Task last = Task.CompletedTask;
        private CtpBroker broker;
        private int sessionID;

        /// <summary>
        /// The investor this session has logged in as; null before login.
        /// </summary>
        internal CtpInvestor Investor { get; private set; }

        public Trader(string flowPath)
        {
        }

        public void SubscribePrivateTopic(SubscriptionMode mode)
        {
        }

        public void SubscribePublicTopic(SubscriptionMode mode)
        {
        }

        public void RegisterFront(string address)
        {
            fronts.Add(address);
        }

        /// <summary>
        /// Connects to the first registered front that a broker serves and raises FrontConnected.
        /// </summary>
        public void Init()
        {
            foreach (var address in fronts)
            {
                broker = CtpBroker.Find(address);
                if (broker != null)
                {
                    break;
                }
            }
            if (broker != null)
            {
                lock (broker)
                {
                    broker.Join(this);
                }
                Post(() => FrontConnected?.Invoke());
            }
        }

        /// <summary>
        /// Drops the connection as the front does: FrontDisconnected with a network reason.
        /// </summary>
        public void Dispose()
        {
            var oldBroker = broker;
            broker = null;
            Investor = null;
            oldBroker?.Leave(this);
            Post(() => FrontDisconnected?.Invoke(new FrontDisconnectedEventArgs { ReasonCode = 0x1001 }));
        }

        /// <summary>
        /// Callbacks run one after another, on a pool thread, in the order they were posted.
        /// </summary>
        internal void Post(Action callback)
        {
            lock (postLock)
            {
                last = last.ContinueWith(_ => callback(), TaskScheduler.Default);
            }
        }

        private int Request(int requestID, Action work)
        {
            if (broker == null)
            {
                return -1;
            }
            lock (broker)
            {
                work();
            }
            return 0;
        }

        /// <summary>
        /// A report carries the record as it stood when sent, as a front's copy does.
        /// </summary>
        private static T Copy<T>(T record) where T : class =>
            (T)typeof(object).GetMethod("MemberwiseClone", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(record, null);

        private static ResponseInformation Ok() => new ResponseInformation { ErrorID = 0, ErrorMsg = "正确" };

        private static ResponseInformation Error(int id, string msg) => new ResponseInformation { ErrorID = id, ErrorMsg = msg };

        /// <summary>
        /// Answers a query with one callback per row, the last flagged; no rows gives one callback
        /// with null data.
        /// </summary>
        private void Rows<T>(IList<T> rows, int requestID, Action<T, ResponseInformation, int, bool> raise) where T : class
        {
            if (rows.Count == 0)
            {
                raise(null, Ok(), requestID, true);
                return;
            }
            for (int i = 0; i < rows.Count; i++)
            {
                raise(rows[i], Ok(), requestID, i == rows.Count - 1);
            }
        }

        public class FrontDisconnectedEventArgs : EventArgs
        {
            public int ReasonCode { get; set; }
        }

        public class AuthenticateResponseEventArgs : EventArgs
        {
            public AuthenticateResponseData AuthResponseData { get; set; }
            public ResponseInformation ResponseInfo { get; set; }
            public int RequestID { get; set; }
        }

        public class UserLoginResponseEventArgs : EventArgs
        {
            public UserLoginResponseData LoginResonseData { get; set; }
            public ResponseInformation ResponseInfo { get; set; }
            public int RequestID { get; set; }
        }

        public class RspOnRtnTradingNoticeEventArgs : EventArgs
        {
        }

        public class QryAccountResEventArgs : EventArgs
        {
            public QryAccountResponseData QryAccountResData { get; set; }
            public ResponseInformation ResponseInfo { get; set; }
            public int RequestID { get; set; }
        }

        public class RspQryOrderEventArgs : EventArgs
        {
            public RtnOrderResponseData QryOrderResData { get; set; }
            public ResponseInformation ResponseInfo { get; set; }
            public int RequestID { get; set; }
            public bool IsLast { get; set; }
        }

        public class OrderInsertResEventArgs : EventArgs
        {
            public ResponseInformation ResponseInfo { get; set; }
            public int RequestID { get; set; }
        }

        public class ErrRtnOrderInsertResEventArgs : EventArgs
        {
            public OrderInsertRequestData OrderInsertResData { get; set; }
            public ResponseInformation ResponseInfo { get; set; }
        }

        public class RspOnRtnOrderEventArgs : EventArgs
        {
            public RtnOrderResponseData RtnOrderResData { get; set; }
        }

        public class RspOnRtnTradeEventArgs : EventArgs
        {
            public RtnTradeResponseData RtnTradeResData { get; set; }
        }
    }
}
