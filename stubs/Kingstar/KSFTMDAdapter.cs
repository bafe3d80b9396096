// Part of the Kingstar stand-in (the KSFT market-data API wrapper, namespace KSFT): the market-data
// API object. RegisterFront names the front, Init connects to it if it is served
// (OnFrontConnected); a login with a user id is accepted, one without is refused; subscribed
// instruments' ticks then arrive through OnRtnDepthMarketData. Requests return 0 when sent, -1
// with no connection; callbacks come on this session's own delivery thread, in order.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace KSFT
{
    public class KSFTMDAdapter
    {
        private readonly BlockingCollection<Action> _outbox = new BlockingCollection<Action>();
        private readonly HashSet<string> _subscribed = new HashSet<string>();
        private string _front;
        private KingstarQuoteFront _connected;
        private volatile bool _loggedIn;

        public event FrontConnected OnFrontConnected;
        public event FrontDisconnected OnFrontDisconnected;
        public event RspUserLogin OnRspUserLogin;
        public event RtnDepthMarketData OnRtnDepthMarketData;

        public KSFTMDAdapter(string flowPath, bool isUsingUdp)
        {
            new Thread(() => { foreach (var action in _outbox.GetConsumingEnumerable()) action(); }) { IsBackground = true }.Start();
        }

        public void RegisterFront(string address) { _front = address; }

        public void Init()
        {
            _connected = KingstarQuoteFront.Find(_front);
            if (_connected == null)
                return;
            _connected.Join(this);
            _outbox.Add(() => OnFrontConnected?.Invoke());
        }

        public int ReqUserLogin(ThostFtdcReqUserLoginField req, int requestID)
        {
            if (_connected == null)
                return -1;
            bool ok = !string.IsNullOrEmpty(req?.UserID);
            _outbox.Add(() =>
            {
                _loggedIn = ok;
                var info = new ThostFtdcRspInfoField { ErrorID = ok ? 0 : 3, ErrorMsg = ok ? "正确" : "不合法的登录" };
                var rsp = ok ? new ThostFtdcRspUserLoginField { TradingDay = DateTime.Now.ToString("yyyyMMdd"), LoginTime = DateTime.Now.ToString("HH:mm:ss"), FrontID = 1, SessionID = requestID } : null;
                OnRspUserLogin?.Invoke(rsp, info, requestID, true);
            });
            return 0;
        }

        public int SubscribeMarketData(string[] instruments)
        {
            if (_connected == null)
                return -1;
            lock (_subscribed)
                _subscribed.UnionWith(instruments);
            return 0;
        }

        public int UnSubscribeMarketData(string[] instruments)
        {
            if (_connected == null)
                return -1;
            lock (_subscribed)
                _subscribed.ExceptWith(instruments);
            return 0;
        }

        /// <summary>Leaves the front; no callback follows.</summary>
        public void Release()
        {
            _connected?.Leave(this);
            _connected = null;
            _loggedIn = false;
            _outbox.CompleteAdding();
        }

        internal bool IsSubscribed(string instrumentID)
        {
            lock (_subscribed)
                return _subscribed.Contains(instrumentID);
        }

        internal void Deliver(ThostFtdcDepthMarketDataField tick)
        {
            if (!_outbox.IsAddingCompleted)
                _outbox.TryAdd(() => { if (_loggedIn && IsSubscribed(tick.InstrumentID)) OnRtnDepthMarketData?.Invoke(tick); });
        }
    }
}
