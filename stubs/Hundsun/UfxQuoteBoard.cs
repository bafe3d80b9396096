// Part of the hundsun.t2sdk stand-in: the UFX futures quote service behind a server address, kept
// in memory. It answers 338415 (the Fens quote address: ar_server, safe_level, comm_pwd, set by
// UseFens), 620001 on issue type 33100 (subscribe the rows' futu_code) and 620002 (unsubscribe
// them), and sends each quote fed to it (Feed) as a 620003 push on issue type 33100, whose QH
// field holds the quote's fields joined by \x01, to the connections subscribed to its symbol; the
// quote's last price also moves the symbol's last price at the trading counters (UfxCounter).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace hundsun.t2sdk
{
    public class UfxQuoteBoard
    {
        private const int IssueQuote = 33100;
        private static readonly ConcurrentDictionary<string, UfxQuoteBoard> Boards = new ConcurrentDictionary<string, UfxQuoteBoard>();

        private readonly object _lock = new object();
        private readonly List<Tuple<CT2Connection, string>> _subscriptions = new List<Tuple<CT2Connection, string>>();
        private readonly BlockingCollection<Tuple<string, string>> _pushes = new BlockingCollection<Tuple<string, string>>();
        private Dictionary<string, object> _fens;

        private UfxQuoteBoard()
        {
            new Thread(PushLoop) { IsBackground = true, Name = "UfxQuoteBoard push" }.Start();
        }

        /// <summary>The quote service at the address, created the first time.</summary>
        public static UfxQuoteBoard At(string servers) { return Boards.GetOrAdd(servers, _ => new UfxQuoteBoard()); }

        /// <summary>Makes 338415 name another quote server, as a Fens entry server does.</summary>
        public void UseFens(string server, string safeLevel, string commPwd)
        {
            _fens = new Dictionary<string, object> { ["ar_server"] = server, ["safe_level"] = safeLevel, ["comm_pwd"] = commPwd };
        }

        /// <summary>
        /// Publishes a quote: fields[6] is its symbol, fields[12] its last price, which it moves at
        /// the trading counters; the fields are sent as the push's QH record.
        /// </summary>
        public void Feed(string[] fields)
        {
            if (double.TryParse(fields[12], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var last))
                UfxCounter.Move(fields[6], last);
            _pushes.Add(Tuple.Create(fields[6], string.Join("\u0001", fields.Select(f => f ?? string.Empty))));
        }

        /// <summary>
        /// The answer to a quote request made on the address, or null when the request is not a
        /// quote request (the trading counter answers it).
        /// </summary>
        internal static CT2BizMessage Handle(string servers, CT2Connection connection, CT2BizMessage request)
        {
            int function = request.GetFunction();
            bool quote = function == 338415 || function == 620002 || (function == 620001 && request.GetIssueType() == IssueQuote);
            return quote && request.GetPacketType() == CT2tag_def.REQUEST_PACKET ? At(servers).Answer(connection, request) : null;
        }

        internal static void Detach(string servers, CT2Connection connection)
        {
            if (Boards.TryGetValue(servers, out var board))
                lock (board._lock)
                    board._subscriptions.RemoveAll(s => s.Item1 == connection);
        }

        private CT2BizMessage Answer(CT2Connection connection, CT2BizMessage request)
        {
            var answer = new CT2BizMessage();
            answer.SetFunction(request.GetFunction());
            answer.SetPacketType(CT2tag_def.ANSWER_PACKET);
            answer.SetIssueType(request.GetIssueType());
            if (request.GetFunction() == 338415)
            {
                answer.SetContent(T2DataSet.Of(_fens ?? new Dictionary<string, object> { ["ar_server"] = string.Empty }));
                return answer;
            }
            var key = request.ReadKeyInfo();
            var codes = Enumerable.Range(0, key.Rows.Count).Select(i => Convert.ToString(key.Row(i).TryGetValue("futu_code", out var c) ? c : null)).Where(c => !string.IsNullOrEmpty(c)).ToList();
            lock (_lock)
            {
                foreach (var code in codes)
                {
                    _subscriptions.RemoveAll(s => s.Item1 == connection && s.Item2 == code);
                    if (request.GetFunction() == 620001)
                        _subscriptions.Add(Tuple.Create(connection, code));
                }
            }
            answer.SetKeyInfo(T2DataSet.Of(new Dictionary<string, object> { ["issue_type"] = IssueQuote }));
            return answer;
        }

        private void PushLoop()
        {
            foreach (var push in _pushes.GetConsumingEnumerable())
            {
                List<CT2Connection> targets;
                lock (_lock)
                    targets = _subscriptions.Where(s => s.Item2 == push.Item1).Select(s => s.Item1).ToList();
                foreach (var connection in targets)
                {
                    var msg = new CT2BizMessage();
                    msg.SetFunction(620003);
                    msg.SetPacketType(CT2tag_def.REQUEST_PACKET);
                    msg.SetIssueType(IssueQuote);
                    msg.SetContent(T2DataSet.Of(new Dictionary<string, object> { ["QH"] = push.Item2 }));
                    try
                    {
                        connection.Callback?.OnReceivedBizMsg(connection, 0, msg);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }
}
