// Part of the Kingstar stand-in (the KSFT trading API wrapper, namespace KSFT): the trader API
// object. RegisterFront names the counter's front, Init connects to it (OnFrontConnected), and
// each request returns 0 once it is handed to the counter (-1 before Init or after Release);
// its answer comes later through the matching event, on this trader's own delivery thread, in
// the order the counter sends them.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace KSFT
{
    public class KSFTTraderAdapter
    {
        private readonly BlockingCollection<Action> _outbox = new BlockingCollection<Action>();
        private string _front;
        private KingstarCounter _counter;

        public event FrontConnected OnFrontConnected;
        public event FrontDisconnected OnFrontDisconnected;
        public event RspUserLogin OnRspUserLogin;
        public event Action<ThostFtdcInputOrderField, ThostFtdcRspInfoField, int, bool> OnRspOrderInsert;
        public event Action<ThostFtdcInputOrderActionField, ThostFtdcRspInfoField, int, bool> OnRspOrderAction;
        public event Action<ThostFtdcOrderField> OnRtnOrder;
        public event Action<ThostFtdcTradeField> OnRtnTrade;
        public event Action<ThostFtdcTradingAccountField, ThostFtdcRspInfoField, int, bool> OnRspQryTradingAccount;
        public event Action<ThostFtdcInvestorPositionField, ThostFtdcRspInfoField, int, bool> OnRspQryInvestorPosition;
        public event Action<ThostFtdcOrderField, ThostFtdcRspInfoField, int, bool> OnRspQryOrder;
        public event Action<ThostFtdcTradeField, ThostFtdcRspInfoField, int, bool> OnRspQryTrade;
        public event Action<ThostFtdcInstrumentField, ThostFtdcRspInfoField, int, bool> OnRspQryInstrument;

        /// <summary>
        /// The flow path is ignored and no flow files are written, unlike the real API, which keeps
        /// its flow files under that directory.
        /// </summary>
        public KSFTTraderAdapter(string flowPath)
        {
            var thread = new Thread(() => { foreach (var action in _outbox.GetConsumingEnumerable()) action(); }) { IsBackground = true };
            thread.Start();
        }

        internal string UserID { get; set; }

        public void RegisterFront(string address) { _front = address; }

        /// <summary>
        /// Any address connects at once, because At creates a counter for whatever front is named;
        /// the real API raises OnFrontConnected only after the front answers.
        /// </summary>
        public void Init()
        {
            _counter = KingstarCounter.At(_front);
            Post(() => OnFrontConnected?.Invoke());
        }

        public void Release()
        {
            _counter?.Leave(this);
            _counter = null;
            Post(() => OnFrontDisconnected?.Invoke(0));
            _outbox.CompleteAdding();
        }

        internal void Post(Action action)
        {
            if (!_outbox.IsAddingCompleted)
                _outbox.Add(action);
        }

        internal void RtnOrder(ThostFtdcOrderField order) { Post(() => OnRtnOrder?.Invoke(order)); }

        internal void RtnTrade(ThostFtdcTradeField trade) { Post(() => OnRtnTrade?.Invoke(trade)); }

        /// <summary>
        /// Only 0 or -1 comes back here; the real API can also return -2 or -3 when its
        /// pending-request queue or its per-second request limit is exceeded.
        /// </summary>
        private int Send(Action<KingstarCounter> request)
        {
            var counter = _counter;
            if (counter == null)
                return -1;
            request(counter);
            return 0;
        }

        private void Rows<T>(KingstarCounter.Answer<T> answer, int requestID, Action<T, ThostFtdcRspInfoField, int, bool> handler) where T : class
        {
            Post(() =>
            {
                if (answer.Rows.Count == 0)
                    handler?.Invoke(null, answer.Info, requestID, true);
                for (int i = 0; i < answer.Rows.Count; i++)
                    handler?.Invoke(answer.Rows[i], answer.Info, requestID, i == answer.Rows.Count - 1);
            });
        }

        public int ReqUserLogin(ThostFtdcReqUserLoginField field, int requestID)
        {
            return Send(c =>
            {
                var reply = c.Login(this, field, out var info);
                Post(() => OnRspUserLogin?.Invoke(reply, info, requestID, true));
            });
        }

        public int ReqOrderInsert(ThostFtdcInputOrderField field, int requestID)
        {
            return Send(c =>
            {
                var info = c.Insert(this, field);
                if (info.ErrorID != 0)
                    Post(() => OnRspOrderInsert?.Invoke(field, info, requestID, true));
            });
        }

        public int ReqOrderAction(ThostFtdcInputOrderActionField field, int requestID)
        {
            return Send(c =>
            {
                var info = c.Cancel(this, field);
                if (info.ErrorID != 0)
                    Post(() => OnRspOrderAction?.Invoke(field, info, requestID, true));
            });
        }

        public int ReqQryTradingAccount(int requestID) { return Send(c => Rows(c.Account(this), requestID, OnRspQryTradingAccount)); }

        public int ReqQryInvestorPosition(int requestID) { return Send(c => Rows(c.Positions(this), requestID, OnRspQryInvestorPosition)); }

        public int ReqQryOrder(int requestID) { return Send(c => Rows(c.Orders(this), requestID, OnRspQryOrder)); }

        public int ReqQryTrade(int requestID) { return Send(c => Rows(c.Trades(this), requestID, OnRspQryTrade)); }

        public int ReqQryInstrument(int requestID) { return Send(c => Rows(c.Instruments(this), requestID, OnRspQryInstrument)); }
    }
}
