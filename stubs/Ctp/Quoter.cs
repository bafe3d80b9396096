// Stand-in for the CTP managed market-data API (Ctp.Core): Quoter, the session with one
// market-data front (CtpQuoteFront). It connects, logs in (a market-data front takes any user)
// and sends the ticks of the instruments subscribed (each one's latest at subscription and at
// login). Requests return 0 when sent, -1 with no
// connection; answers arrive later on a pool thread, in the order a front sends them.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ctp.Core
{
    public delegate void UserLoginResponseHandler(UserLoginResponseData pRspUserLogin, ResponseInformation pRspInfo, int nRequestID, bool bIsLast);

    public class Quoter
    {
        private readonly List<string> fronts = new List<string>();
        private readonly HashSet<string> subscribed = new HashSet<string>();
        private readonly Dictionary<string, RtnDepthMarketResponseData> sent = new Dictionary<string, RtnDepthMarketResponseData>();
        private readonly object postLock = new object();
        private Task last = Task.CompletedTask;
        private CtpQuoteFront front;
        private bool loggedIn;

        public event Action OnFrontConnected;
        public event Action<int> OnFrontDisconnected;
        public event UserLoginResponseHandler UserLoginResponse;
        public event Action<RtnDepthMarketResponseData> OnRtnDepthMarketData;

        public void RegisterFront(string address)
        {
            fronts.Add(address);
        }

        /// <summary>
        /// Connects to the first registered front that is served and raises OnFrontConnected.
        /// </summary>
        public void Init()
        {
            foreach (var address in fronts)
            {
                front = CtpQuoteFront.Find(address);
                if (front != null)
                {
                    break;
                }
            }
            if (front != null)
            {
                front.Join(this);
                Post(() => OnFrontConnected?.Invoke());
            }
        }

        public int ReqUserLogin(UserLoginRequestData request, int requestID)
        {
            if (front == null)
            {
                return -1;
            }
            Post(() =>
            {
                loggedIn = true;
                var rsp = new UserLoginResponseData { FrontID = 1, SessionID = requestID, TradingDay = DateTime.Now.ToString("yyyyMMdd"), LoginTime = DateTime.Now.ToString("HH:mm:ss") };
                UserLoginResponse?.Invoke(rsp, new ResponseInformation { ErrorID = 0, ErrorMsg = "正确" }, requestID, true);
                // Instruments subscribed before the login get their latest tick now.
                List<string> ids;
                lock (subscribed)
                {
                    ids = new List<string>(subscribed);
                }
                foreach (var id in ids)
                {
                    var tick = front?.Latest(id);
                    if (tick != null)
                    {
                        Deliver(tick);
                    }
                }
            });
            return 0;
        }

        /// <summary>
        /// Subscribes the first count instruments; each one's latest tick, if the front holds one,
        /// is sent at once.
        /// </summary>
        public int SubscribeMarketData(List<string> instruments, int count)
        {
            if (front == null)
            {
                return -1;
            }
            for (int i = 0; i < count && i < instruments.Count; i++)
            {
                var id = instruments[i];
                lock (subscribed)
                {
                    subscribed.Add(id);
                }
                var tick = front.Latest(id);
                if (tick != null)
                {
                    Deliver(tick);
                }
            }
            return 0;
        }

        public int UnSubscribeMarketData(List<string> instruments, int count)
        {
            if (front == null)
            {
                return -1;
            }
            lock (subscribed)
            {
                for (int i = 0; i < count && i < instruments.Count; i++)
                {
                    subscribed.Remove(instruments[i]);
                }
            }
            return 0;
        }

        /// <summary>
        /// Leaves the front; no callback follows.
        /// </summary>
        public void Release()
        {
            front?.Leave(this);
            front = null;
            loggedIn = false;
        }

        internal bool IsSubscribed(string instrumentID)
        {
            lock (subscribed)
            {
                return subscribed.Contains(instrumentID);
            }
        }

        /// <summary>
        /// Ticks reach only a logged-in session, as a copy of the front's record.
        /// </summary>
        internal void Deliver(RtnDepthMarketResponseData tick)
        {
            var copy = (RtnDepthMarketResponseData)typeof(object).GetMethod("MemberwiseClone", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(tick, null);
            Post(() =>
            {
                // A tick fed once is sent once, though it may be queued both at login and as fed.
                if (loggedIn && IsSubscribed(copy.InstrumentID) && !(sent.TryGetValue(copy.InstrumentID, out var last) && ReferenceEquals(last, tick)))
                {
                    sent[copy.InstrumentID] = tick;
                    OnRtnDepthMarketData?.Invoke(copy);
                }
            });
        }

        private void Post(Action callback)
        {
            lock (postLock)
            {
                last = last.ContinueWith(_ => callback(), TaskScheduler.Default);
            }
        }
    }
}
