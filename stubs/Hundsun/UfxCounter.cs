// Part of the hundsun.t2sdk stand-in: the UFX futures counter behind a server address, kept in
// memory. It answers the function numbers the trading adapter sends:
// 331480 session id, 331481 client authentication, 331482 terminal information, 331100 login
// (an account's first login opens it with that password; a later one with another password is
// refused), 338401 login log, 620001 subscriptions (issue types 33101 order/fill reports,
// 33118 trading status, 33110 exercise reports), 338300 fund, 338301 orders, 338302 trades,
// 338303 positions, 338307 position details, 338204 order, 338217 cancel. It trades the futures
// it lists (an unknown code or a close beyond the position held is refused). A market order
// (entrust_prop F1) fills at once at its price, a limit order that reaches the last price at that
// last price; another limit order rests until cancelled. The account's book
// (stubs/Shared/CounterBook.cs) keeps its positions and funds from its fills (margin 10% of the
// open value, fees 0.01% of it, close profit); position profit is taken at the last price (fixed
// to start), which each fill and each quote fed to UfxQuoteBoard moves. Each order change and
// fill is pushed (620003) to the account's 33101 subscribers in the order it happened. Errors come
// back as a row with error_no and error_info, as the counter does; other function numbers too.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using StandIn;

namespace hundsun.t2sdk
{
    internal class UfxCounter
    {
        private const int IssueExecReport = 33101;
        private const double MarginRate = 0.1, FeeRate = 0.0001;
        private static readonly Dictionary<string, int> Multiples = new Dictionary<string, int> { ["rb2610"] = 10, ["rb2612"] = 10, ["m2609"] = 10, ["IF2612"] = 300 };
        private static readonly ConcurrentDictionary<string, double> LastPrices = new ConcurrentDictionary<string, double>(
            new Dictionary<string, double> { ["rb2610"] = 3500, ["rb2612"] = 3500, ["m2609"] = 3000, ["IF2612"] = 4000 });
        private static readonly ConcurrentDictionary<string, UfxCounter> Counters = new ConcurrentDictionary<string, UfxCounter>();

        private readonly object _lock = new object();
        private readonly Dictionary<string, string> _passwords = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _tokens = new Dictionary<string, string>();
        private readonly List<Dictionary<string, object>> _orders = new List<Dictionary<string, object>>();
        private readonly List<Dictionary<string, object>> _trades = new List<Dictionary<string, object>>();
        private readonly Dictionary<string, CounterBook> _books = new Dictionary<string, CounterBook>();
        private readonly List<Tuple<CT2Connection, int, string>> _subscriptions = new List<Tuple<CT2Connection, int, string>>();
        private readonly BlockingCollection<Tuple<string, string, sbyte>> _pushes = new BlockingCollection<Tuple<string, string, sbyte>>();
        private int _lastOrder;
        private int _lastTrade;
        private int _lastSession;

        private UfxCounter()
        {
            new Thread(PushLoop) { IsBackground = true, Name = "UfxCounter push" }.Start();
        }

        public static UfxCounter At(string servers) { return Counters.GetOrAdd(servers, _ => new UfxCounter()); }

        public void Detach(CT2Connection connection)
        {
            lock (_lock)
                _subscriptions.RemoveAll(s => s.Item1 == connection);
        }

        public CT2BizMessage Handle(CT2Connection connection, CT2BizMessage request)
        {
            if (request.GetPacketType() != CT2tag_def.REQUEST_PACKET)
                return null;
            var answer = new CT2BizMessage();
            answer.SetFunction(request.GetFunction());
            answer.SetPacketType(CT2tag_def.ANSWER_PACKET);
            answer.SetIssueType(request.GetIssueType());
            answer.SetSystemNo(request.GetSystemNo());
            if (request.GetFunction() == 620001)
            {
                var key = request.ReadKeyInfo();
                var row = key.Rows.Count > 0 ? key.Row(0) : new Dictionary<string, object>();
                lock (_lock)
                {
                    var error = CheckToken(row);
                    if (error == null)
                        _subscriptions.Add(Tuple.Create(connection, request.GetIssueType(), Str(row, "fund_account")));
                    answer.SetKeyInfo(T2DataSet.Of(error ?? new Dictionary<string, object> { ["issue_type"] = request.GetIssueType() }));
                }
                return answer;
            }
            var content = request.ReadContent();
            var req = content.Rows.Count > 0 ? content.Row(0) : new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            List<Dictionary<string, object>> rows;
            lock (_lock)
                rows = Answer(request.GetFunction(), req);
            answer.SetContent(T2DataSet.Of(rows.Cast<IDictionary<string, object>>(), "fund_account"));
            return answer;
        }

        private List<Dictionary<string, object>> Answer(int function, Dictionary<string, object> req)
        {
            var none = new List<Dictionary<string, object>>();
            var account = Str(req, "fund_account");
            switch (function)
            {
                case 331480:
                    return One(new Dictionary<string, object> { ["session_id"] = Guid.NewGuid().ToString("N") });
                case 331481:
                    return string.IsNullOrEmpty(Str(req, "encrypted_session_id")) ? Error(-1, "客户端认证失败") : none;
                case 331482:
                    return none;
                case 331100:
                    return Login(req);
            }
            var denied = CheckToken(req);
            if (denied != null)
                return One(denied);
            switch (function)
            {
                case 338401:
                    return none;
                case 338303:
                    return Positions(account);
                case 338307:
                    return CounterBook.Of(_books, account).Lots.Where(l => l.Volume > 0).Select(l => new Dictionary<string, object>
                    {
                        ["fund_account"] = account, ["futu_exch_type"] = l.Exchange, ["futu_code"] = l.Instrument, ["business_id"] = l.TradeID,
                        ["entrust_bs"] = l.Long ? "1" : "2", ["hedge_type"] = "2", ["current_amount"] = l.Volume + l.Closed, ["drop_amount"] = l.Closed,
                        ["futu_open_price"] = l.Price, ["hold_margin"] = l.Margin, ["open_date"] = l.OpenDate, ["arbithold_id"] = string.Empty,
                    }).ToList();
                case 338300:
                    var book = CounterBook.Of(_books, account);
                    var frozen = Resting(account).Where(o => Str(o, "futures_direction") == "1")
                        .Sum(o => Num(o, "futu_entrust_price") * Num(o, "entrust_amount") * Multiples[Str(o, "futu_code")] * MarginRate);
                    var available = book.Available(Last, frozen);
                    return One(new Dictionary<string, object>
                    {
                        ["fund_account"] = account, ["money_type"] = "0", ["begin_equity_balance"] = book.Deposit,
                        ["equity_balance"] = book.Balance(Last), ["enable_balance"] = available, ["fetch_balance"] = Math.Max(0, available),
                        ["pre_entrust_balance"] = frozen, ["hold_margin"] = book.Margin, ["business_fare"] = book.Fees,
                        ["drop_income"] = book.CloseProfit, ["hold_income"] = book.PositionProfit(Last),
                    });
                case 338301:
                    return _orders.Where(o => Mine(o, account)).Select(o => new Dictionary<string, object>(o)).ToList();
                case 338302:
                    return _trades.Where(o => Mine(o, account)).Select(o => new Dictionary<string, object>(o)).ToList();
                case 338204:
                    return Order(req, account);
                case 338217:
                    return Cancel(req, account);
            }
            return Error(-1, "功能号" + function + "不支持");
        }

        /// <summary>Moves the instrument's last price, for the futures the counters list.</summary>
        internal static void Move(string code, double price)
        {
            if (code != null && Multiples.ContainsKey(code))
                LastPrices[code] = price;
        }

        private static double Last(string code) { return LastPrices[code]; }

        private IEnumerable<Dictionary<string, object>> Resting(string account) { return _orders.Where(o => Mine(o, account) && Str(o, "entrust_status") == "0"); }

        private List<Dictionary<string, object>> Positions(string account)
        {
            return CounterBook.Of(_books, account).Holdings(Last).Select(h =>
            {
                // Resting closes freeze the volume they close: a sell closes the long side.
                var frozen = (int)Resting(account).Where(o => Str(o, "futu_code") == h.Instrument && Str(o, "futures_direction") != "1"
                    && (Str(o, "entrust_bs") == "2") == h.Long).Sum(o => Num(o, "entrust_amount"));
                return new Dictionary<string, object>
                {
                    ["fund_account"] = account, ["futu_exch_type"] = h.Exchange, ["futu_code"] = h.Instrument, ["entrust_bs"] = h.Long ? "1" : "2",
                    ["hedge_type"] = "2", ["real_amount"] = h.Volume, ["enable_amount"] = h.Volume - frozen, ["real_current_amount"] = h.Today,
                    ["real_enable_amount"] = Math.Max(0, h.Today - frozen), ["average_price"] = h.AveragePrice, ["average_hold_price"] = h.AveragePrice,
                    ["hold_margin"] = h.Margin, ["hold_income"] = h.Profit, ["hold_income_float"] = h.Profit,
                };
            }).ToList();
        }

        private List<Dictionary<string, object>> Login(Dictionary<string, object> req)
        {
            var account = Str(req, "account_content");
            var password = Str(req, "password");
            if (string.IsNullOrEmpty(account) || string.IsNullOrEmpty(password))
                return Error(-51, "账号或密码为空");
            if (_passwords.TryGetValue(account, out var known) && known != password)
                return Error(-63, "客户密码错误");
            _passwords[account] = password;
            var token = Guid.NewGuid().ToString("N");
            _tokens[token] = account;
            return One(new Dictionary<string, object>
            {
                ["client_id"] = account, ["user_token"] = token, ["sysnode_id"] = "1", ["branch_no"] = "1",
                ["session_no"] = (++_lastSession).ToString(), ["init_date"] = DateTime.Now.ToString("yyyyMMdd"),
                ["tabconfirm_flag"] = "0",
            });
        }

        private Dictionary<string, object> CheckToken(Dictionary<string, object> req)
        {
            if (_tokens.TryGetValue(Str(req, "user_token"), out var account) && account == Str(req, "fund_account"))
                return null;
            return new Dictionary<string, object> { ["error_no"] = "-1", ["error_info"] = "用户未登录或令牌无效" };
        }

        private List<Dictionary<string, object>> Order(Dictionary<string, object> req, string account)
        {
            var amount = (int)Num(req, "entrust_amount");
            var code = Str(req, "futu_code").Trim();
            if (code.Length == 0)
                code = Str(req, "arbit_code").Trim();
            if (_passwords[account] != Str(req, "password"))
                return Error(-63, "客户密码错误");
            if (amount <= 0)
                return Error(-1, "委托数量错误");
            if (code.Length == 0)
                return Error(-1, "合约代码为空");
            if (!Multiples.ContainsKey(code))
                return Error(-1, "合约代码不存在");
            if (Str(req, "futures_direction") != "1" && CounterBook.Of(_books, account).Held(code, Str(req, "entrust_bs") == "2") < amount)
                return Error(-1, "可平仓数量不足");
            var now = DateTime.Now;
            var order = new Dictionary<string, object>
            {
                ["fund_account"] = account, ["entrust_no"] = (++_lastOrder).ToString(), ["futu_exch_type"] = Str(req, "futu_exch_type"),
                ["futu_code"] = code, ["arbit_code"] = Str(req, "arbit_code").Trim(), ["entrust_bs"] = Str(req, "entrust_bs"),
                ["futures_direction"] = Str(req, "futures_direction"), ["hedge_type"] = Str(req, "hedge_type"),
                ["entrust_amount"] = amount.ToString(), ["business_amount"] = "0",
                ["futu_entrust_price"] = Num(req, "futu_entrust_price").ToString("R", System.Globalization.CultureInfo.InvariantCulture), ["entrust_prop"] = Str(req, "entrust_prop"),
                ["entrust_status"] = "0", ["init_date"] = now.ToString("yyyyMMdd"), ["entrust_time"] = now.ToString("HHmmss"),
                ["confirm_id"] = "C" + _lastOrder, ["report_id"] = "R" + _lastOrder, ["session_no"] = _lastSession.ToString(),
                ["error_message"] = string.Empty,
            };
            _orders.Add(order);
            PushOrder(order);
            // Each fill takes the order's whole entrust_amount in one trade, so business_amount
            // here goes straight from 0 to the full size. On an exchange a crossing limit order
            // can be filled in parts, over several trades.
            var limit = Num(order, "futu_entrust_price");
            if (Str(order, "entrust_prop") == "F1")
                Fill(order, now, limit);
            else if (Str(order, "entrust_bs") == "1" ? limit >= Last(code) : limit <= Last(code))
                Fill(order, now, Last(code));
            return One(new Dictionary<string, object> { ["entrust_no"] = order["entrust_no"] });
        }

        private void Fill(Dictionary<string, object> order, DateTime now, double price)
        {
            order["business_amount"] = order["entrust_amount"];
            order["entrust_status"] = "2";
            var trade = new Dictionary<string, object>
            {
                ["fund_account"] = order["fund_account"], ["entrust_no"] = order["entrust_no"], ["business_id"] = "T" + (++_lastTrade),
                ["futu_exch_type"] = order["futu_exch_type"], ["futu_code"] = order["futu_code"], ["entrust_bs"] = order["entrust_bs"],
                ["futures_direction"] = order["futures_direction"], ["hedge_type"] = order["hedge_type"],
                ["futu_business_price"] = price.ToString("R", System.Globalization.CultureInfo.InvariantCulture), ["business_amount"] = order["entrust_amount"],
                ["business_time"] = now.ToString("HHmmss"), ["init_date"] = now.ToString("yyyyMMdd"), ["business_fare"] = "0",
                ["drop_income_float"] = "0", ["confirm_id"] = order["confirm_id"],
            };
            var code = Str(order, "futu_code");
            var book = CounterBook.Of(_books, Str(order, "fund_account"));
            double fees = book.Fees;
            double profit = book.Fill(code, Str(order, "futu_exch_type"), Str(trade, "business_id"), Str(order, "entrust_bs") == "1",
                Str(order, "futures_direction") == "1", (int)Num(order, "entrust_amount"), price, Multiples[code], MarginRate, FeeRate);
            trade["business_fare"] = (book.Fees - fees).ToString("R", System.Globalization.CultureInfo.InvariantCulture);
            trade["drop_income_float"] = profit.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
            Move(code, price);
            _trades.Add(trade);
            var f = new string[43];
            f[0] = Str(order, "entrust_no"); f[1] = Str(order, "fund_account"); f[2] = Str(order, "futu_exch_type");
            f[3] = Str(trade, "business_id"); f[4] = Str(order, "futu_code"); f[5] = Str(order, "entrust_bs");
            f[6] = Str(order, "futures_direction"); f[7] = Str(trade, "futu_business_price"); f[8] = Str(trade, "business_amount");
            f[9] = Str(order, "hedge_type"); f[11] = Str(order, "report_id"); f[15] = Str(order, "entrust_amount");
            f[16] = Str(order, "business_amount"); f[18] = Str(order, "futu_entrust_price"); f[19] = Str(order, "entrust_status");
            f[26] = Str(trade, "business_time"); f[27] = Str(order, "confirm_id"); f[30] = Str(order, "entrust_prop");
            f[34] = Str(order, "session_no"); f[36] = "0"; f[42] = "0";
            Push(Str(order, "fund_account"), f, (sbyte)'B');
        }

        private List<Dictionary<string, object>> Cancel(Dictionary<string, object> req, string account)
        {
            var no = Str(req, "entrust_no");
            var order = _orders.FirstOrDefault(o => Mine(o, account) && Str(o, "entrust_no") == no);
            if (order == null)
                return Error(-1, "委托不存在");
            if (Str(order, "entrust_status") != "0")
                return Error(-1, "委托已成交或已撤销，不能撤单");
            order["entrust_status"] = "9";
            PushOrder(order);
            return One(new Dictionary<string, object> { ["entrust_no"] = no });
        }

        private void PushOrder(Dictionary<string, object> o)
        {
            var f = new string[33];
            f[0] = Str(o, "entrust_no"); f[1] = Str(o, "fund_account"); f[2] = Str(o, "futu_exch_type"); f[3] = Str(o, "futu_code");
            f[4] = Str(o, "entrust_bs"); f[5] = Str(o, "futures_direction"); f[6] = Str(o, "hedge_type"); f[8] = Str(o, "report_id");
            f[12] = Str(o, "entrust_amount"); f[13] = Str(o, "business_amount"); f[15] = Str(o, "futu_entrust_price");
            f[16] = Str(o, "entrust_status"); f[22] = Str(o, "init_date"); f[23] = Str(o, "entrust_time"); f[24] = Str(o, "confirm_id");
            f[27] = Str(o, "entrust_prop"); f[28] = Str(o, "arbit_code"); f[30] = Str(o, "error_message"); f[32] = Str(o, "session_no");
            Push(Str(o, "fund_account"), f, (sbyte)'A');
        }

        private void Push(string account, string[] fields, sbyte source)
        {
            _pushes.Add(Tuple.Create(account, string.Join("\u0001", fields.Select(x => x ?? string.Empty)), source));
        }

        private void PushLoop()
        {
            foreach (var push in _pushes.GetConsumingEnumerable())
            {
                List<CT2Connection> targets;
                lock (_lock)
                    targets = _subscriptions.Where(s => s.Item2 == IssueExecReport && s.Item3 == push.Item1).Select(s => s.Item1).ToList();
                foreach (var connection in targets)
                {
                    var msg = new CT2BizMessage();
                    msg.SetFunction(620003);
                    msg.SetPacketType(CT2tag_def.REQUEST_PACKET);
                    msg.SetIssueType(IssueExecReport);
                    msg.SetContent(T2DataSet.Of(new Dictionary<string, object> { ["QH"] = push.Item2, ["LY"] = push.Item3 }));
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

        private static bool Mine(Dictionary<string, object> row, string account) { return Str(row, "fund_account") == account; }

        private static List<Dictionary<string, object>> One(Dictionary<string, object> row) { return new List<Dictionary<string, object>> { row }; }

        private static List<Dictionary<string, object>> Error(int no, string info)
        {
            return One(new Dictionary<string, object> { ["error_no"] = no.ToString(), ["error_info"] = info });
        }

        private static string Str(Dictionary<string, object> row, string name)
        {
            if (!row.TryGetValue(name, out var v) || v == null) return string.Empty;
            if (v is sbyte sb) return ((char)sb).ToString();
            return Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);
        }

        private static double Num(Dictionary<string, object> row, string name)
        {
            double.TryParse(Str(row, name), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var d);
            return d;
        }
    }
}
