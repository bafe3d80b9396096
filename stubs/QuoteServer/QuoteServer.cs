// Stand-in for the quote server and the auth server that Privotec.Core's DataCenter and
// AuthCenter talk to (the real ones can't be had). One loopback TCP server speaking the data
// centre's packets (QuotePacket: a BinaryPack head, the packet number, the kind, the payload):
// - auth: its RSA public key; a login of an account of accounts.csv (password sent under the
//   key) or of a guest it registered, which opens a session; the session's passport (no paid
//   rights: Level-2 always off);
// - quote: a session login with the auth session's id; snapshots (id=202), market lists (id=6),
//   searches (id=8) answered from the market data of quotes.csv; subscriptions (id=10001) pushed
//   to when a tick is fed (FeedTick, or "tick" on the console); klines (id=201) made from the
//   prices it served: quotes.csv's open, high, low and latest at its start, then each fed latest;
//   deals (id=205 trade history, id=220 transaction detail): those prices with their times, and a
//   deal subscription (id=10121) pushed each fed latest, with the fed fields it asked for;
//   usage-log uploads (id=1507 GBK, id=1508 UTF-8: Base64 of Snappy-compressed lines) kept in
//   UsageLogs; other request ids are refused;
// - notices to every logged-in session (kick, market initialised, code update).
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using Privotec.Core;
using Privotec.Core.Protocols;

namespace QuoteServer
{
    public class QuoteServer : IDisposable
    {
        private readonly TcpListener _listener;
        private readonly RSACryptoServiceProvider _rsa = new RSACryptoServiceProvider(1024);
        private readonly ConcurrentDictionary<Security, ConcurrentDictionary<Field, object>> _quotes = new ConcurrentDictionary<Security, ConcurrentDictionary<Field, object>>();
        private readonly List<Security> _order = new List<Security>();
        private readonly ConcurrentDictionary<Security, List<(DateTime Time, double Price)>> _prices = new ConcurrentDictionary<Security, List<(DateTime Time, double Price)>>();
        private readonly Dictionary<string, string[]> _accounts = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
        private readonly ConcurrentDictionary<string, string> _sessions = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<string, string> _guests = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<Connection, bool> _connections = new ConcurrentDictionary<Connection, bool>();

        /// <summary>The text of each usage-log upload received, in arrival order.</summary>
        public BlockingCollection<string> UsageLogs { get; } = new BlockingCollection<string>();

        /// <summary>A server on a loopback port (0: any free one) with the data files of <paramref name="dataDirectory"/>.</summary>
        public QuoteServer(int port = 0, string dataDirectory = null)
        {
            dataDirectory = dataDirectory ?? Path.GetDirectoryName(typeof(QuoteServer).Assembly.Location);
            LoadQuotes(Path.Combine(dataDirectory, "quotes.csv"));
            foreach (string[] account in ReadCsv(Path.Combine(dataDirectory, "accounts.csv")).Skip(1))
                _accounts[account[0]] = account;
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            _ = AcceptAsync();
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        /// <summary>Sets fields of a security and pushes them to its subscriptions.</summary>
        public void FeedTick(Security security, IDictionary<QuoteField, object> values)
        {
            ConcurrentDictionary<Field, object> quote = _quotes.GetOrAdd(security, s => new ConcurrentDictionary<Field, object>());
            foreach (var pair in values)
                quote[pair.Key] = pair.Value;
            DateTime now = DateTime.Now;
            bool dealt = values.TryGetValue(QuoteFields.latest, out object latest);
            if (dealt)
            {
                List<(DateTime Time, double Price)> prices = _prices.GetOrAdd(security, s => new List<(DateTime Time, double Price)>());
                lock (prices)
                    prices.Add((now, Convert.ToDouble(latest)));
            }
            foreach (Connection connection in _connections.Keys)
            {
                foreach (var subscription in connection.Subscriptions)
                {
                    if (subscription.Value.Market != security.Market || !subscription.Value.Codes.Contains(security.Code.ToString()) || (subscription.Value.Deals && !dealt))
                        continue;
                    var changed = values.Keys.Cast<Field>().Where(subscription.Value.Fields.Contains);
                    DataRecord record = Record(security, subscription.Value.Deals ? changed : changed.Concat(new[] { (Field)QuoteFields.full_code }).Distinct());
                    if (subscription.Value.Deals)
                        record.Time = now;
                    var push = new DataResponseV2 { Records = { record } };
                    _ = connection.SendAsync(new QuotePacket(subscription.Key, QuotePacketKind.Push, push));
                }
            }
        }

        /// <summary>Sends a notice (kick, market initialised, code update) to every logged-in session.</summary>
        public void Notice(QuotePacketKind kind, string text)
        {
            foreach (Connection connection in _connections.Keys.Where(c => c.UserId != null))
                _ = connection.SendAsync(new QuotePacket(0, kind, new DataResponseV2 { Text = text }));
        }

        /// <summary>Drops every connection, as a server restart or a network cut does; logins stay valid.</summary>
        public void DropConnections()
        {
            foreach (Connection connection in _connections.Keys)
                connection.Client.Close();
        }

        public void Dispose()
        {
            _listener.Stop();
            foreach (Connection connection in _connections.Keys)
                connection.Client.Close();
        }

        private async Task AcceptAsync()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await _listener.AcceptTcpClientAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    return;
                }
                var connection = new Connection(client);
                _connections[connection] = true;
                _ = ServeAsync(connection);
            }
        }

        private async Task ServeAsync(Connection connection)
        {
            try
            {
                QuotePacket packet;
                while ((packet = await QuotePacket.ReadFromAsync(connection.Stream).ConfigureAwait(false)) != null)
                {
                    DataResponse reply = Answer(connection, packet);
                    if (reply != null)
                        await connection.SendAsync(new QuotePacket(packet.Number, QuotePacketKind.Reply, reply)).ConfigureAwait(false);
                }
            }
            catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException || ex is InvalidDataException)
            {
            }
            _connections.TryRemove(connection, out _);
            connection.Client.Close();
        }

        private DataResponse Answer(Connection connection, QuotePacket packet)
        {
            Dictionary<string, string> request = ParseKeyValues(packet.Text);
            switch (packet.Kind)
            {
                case QuotePacketKind.AuthPublicKey:
                    return Text("key=" + Uri.EscapeDataString(_rsa.ToXmlString(false)));
                case QuotePacketKind.AuthRegisterGuest:
                    string guestPassword = Guid.NewGuid().ToString("N").Substring(0, 12);
                    _guests[guestPassword] = (90000 + _guests.Count + 1).ToString();
                    return Text("user=guest&password=" + guestPassword);
                case QuotePacketKind.AuthLogin:
                    return AuthLogin(request);
                case QuotePacketKind.AuthPassport:
                    if (!_sessions.TryGetValue(Value(request, "sessionid"), out string owner) || owner != Value(request, "userid"))
                        return Error(-103, "session not found");
                    return Text("userid=" + owner + "&signvalid=" + DateTime.Now.AddDays(1).ToString("yyyyMMddHH") +
                                "&level2=0&indexfuturelevel2=0&dlfuturelevel2=0&zzfuturelevel2=0&gzfuturelevel2=0");
                case QuotePacketKind.Login:
                    if (!_sessions.TryGetValue(Value(request, "sessionid"), out string user) || user != Value(request, "userid"))
                        return Error(-101, "invalid token");
                    connection.UserId = user;
                    return Text("servertime=" + PrivotecHelper.DateTimeToUnixTimeStamp(DateTime.Now));
            }
            if (connection.UserId == null)
                return packet.Kind == QuotePacketKind.Unsubscribe ? null : (DataResponse)Error(-102, "not logged in");
            switch (packet.Kind)
            {
                case QuotePacketKind.RequestV2:
                    return RequestV2(request);
                case QuotePacketKind.SubscribeV2 when Value(request, "id") == "10001" || Value(request, "id") == "10121":
                    connection.Subscriptions[packet.Number] = new Subscription
                    {
                        Deals = Value(request, "id") == "10121",
                        Market = Market.Parse(Value(request, "market")),
                        Codes = new HashSet<string>(List(request, "codelist")),
                        Fields = new HashSet<Field>(List(request, "datatype").Select(ToField)),
                    };
                    return new DataResponseV2();
                case QuotePacketKind.Unsubscribe:
                    connection.Subscriptions.TryRemove(int.TryParse(packet.Text, out int number) ? number : 0, out _);
                    return null;
                default:
                    return packet.Kind == QuotePacketKind.RequestV3 ? new DataResponseV3 { ErrorCode = -404, ErrorMessage = "unknown request" } : (DataResponse)Error(-404, "unknown request");
            }
        }

        private DataResponse AuthLogin(Dictionary<string, string> request)
        {
            string password;
            try
            {
                password = Encoding.UTF8.GetString(_rsa.Decrypt(Convert.FromBase64String(Value(request, "password")), false));
            }
            catch (Exception)
            {
                return Error(-2, "password not readable");
            }
            string user = Value(request, "user");
            string userId;
            if (user == "guest")
            {
                if (!_guests.TryGetValue(password, out userId))
                    return Error(-1, "wrong user name or password");
            }
            else if (_accounts.TryGetValue(user, out string[] account) && password == (Value(request, "salt") == "1" ? Md5Hex(account[1]) : account[1]))
                userId = account[2];
            else
                return Error(-1, "wrong user name or password");
            string sessionId = Guid.NewGuid().ToString("N");
            _sessions[sessionId] = userId;
            return Text($"userid={userId}&account={Uri.EscapeDataString(user)}&sessionid={sessionId}");
        }

        private DataResponse RequestV2(Dictionary<string, string> request)
        {
            switch (Value(request, "id"))
            {
                case "202":
                    Market market = Market.Parse(Value(request, "market"));
                    List<Field> fields = List(request, "datatype").Select(ToField).ToList();
                    var snapshot = new DataResponseV2();
                    foreach (string code in List(request, "codelist"))
                    {
                        var security = new Security(market, code);
                        if (_quotes.ContainsKey(security))
                            snapshot.Records.Add(Record(security, fields));
                    }
                    return snapshot;
                case "6":
                    Field sortBy = ToField(Value(request, "sortid"));
                    var listed = _order.Where(s => s.Market == Market.Parse(Value(request, "market")))
                        .OrderBy(s => _quotes[s].TryGetValue(sortBy, out object v) ? v as IComparable : null).ToList();
                    if (Value(request, "sortorder") == "D")
                        listed.Reverse();
                    int.TryParse(Value(request, "sortbegin"), out int begin);
                    int.TryParse(Value(request, "sortcount"), out int count);
                    IEnumerable<Security> page = listed.Skip(begin);
                    var list = new DataResponseV2 { TotalCount = listed.Count };
                    list.Records.AddRange((count > 0 ? page.Take(count) : page).Select(s => Record(s, new List<Field> { sortBy })));
                    return list;
                case "8":
                    string pattern = Value(request, "pattern");
                    var found = new DataResponseV2();
                    found.Records.AddRange(_order.Where(s => s.Code.ToString().IndexOf(pattern, StringComparison.OrdinalIgnoreCase) >= 0 ||
                                                             (_quotes[s].TryGetValue(QuoteFields.security_name, out object name) && name.ToString().Contains(pattern)))
                        .Select(s => Record(s, new List<Field> { QuoteFields.security_name })));
                    return found;
                case "201":
                    return Candles(request);
                case "205":
                case "220":
                    return Deals(request);
                case "1507":
                case "1508":
                    byte[] text = Snappier.Snappy.DecompressToArray(Convert.FromBase64String(Value(request, "data")));
                    UsageLogs.Add((Value(request, "id") == "1507" ? PrivotecHelper.GbkEncoding : Encoding.UTF8).GetString(text));
                    return new DataResponseV2();
                default:
                    return Error(-404, "unknown request id " + Value(request, "id"));
            }
        }

        /// <summary>
        /// The bars of a security (id=201), one per period unit (period: Privotec.Core's Period id)
        /// of the prices it served: the last count of them (start=-count) up to end (Unix seconds;
        /// 0: the latest), or those from start on when it is a time.
        /// </summary>
        private DataResponseV2 Candles(Dictionary<string, string> request)
        {
            var security = new Security(Market.Parse(Value(request, "market")), Value(request, "code"));
            int.TryParse(Value(request, "period"), out int period);
            List<Field> fields = List(request, "datatype").Select(ToField).ToList();
            var bars = Served(security, request).GroupBy(p => Slot(p.Time, period)).Select(bar => new DataRecord
            {
                Security = security,
                Time = bar.First().Time,
                Values = new Dictionary<Field, object>
                {
                    [QuoteFields.open] = bar.First().Price,
                    [QuoteFields.high] = bar.Max(p => p.Price),
                    [QuoteFields.low] = bar.Min(p => p.Price),
                    [QuoteFields.latest] = bar.Last().Price,
                }.Where(v => fields.Contains(v.Key)).ToDictionary(v => v.Key, v => v.Value),
            }).ToList();
            return Last(request, bars);
        }

        /// <summary>
        /// The deals of a security (id=205, id=220): each price it served, at its time (of the prices
        /// of one instant, such as the day's open, high, low and latest at start, the last), over the
        /// range of a kline request; the price as latest, when asked for.
        /// </summary>
        private DataResponseV2 Deals(Dictionary<string, string> request)
        {
            var security = new Security(Market.Parse(Value(request, "market")), Value(request, "code"));
            bool price = List(request, "datatype").Select(ToField).Contains(QuoteFields.latest);
            return Last(request, Served(security, request).GroupBy(p => p.Time).Select(g => g.Last()).Select(p => new DataRecord
            {
                Security = security,
                Time = p.Time,
                Values = price ? new Dictionary<Field, object> { [QuoteFields.latest] = p.Price } : new Dictionary<Field, object>(),
            }).ToList());
        }

        /// <summary>The prices a security was served from start to end (Unix seconds; end 0: the latest), all of them for a negative start.</summary>
        private List<(DateTime Time, double Price)> Served(Security security, Dictionary<string, string> request)
        {
            long.TryParse(Value(request, "start"), out long start);
            long.TryParse(Value(request, "end"), out long end);
            DateTime from = start < 0 ? DateTime.MinValue : start.UnixTimeStampToDateTime();
            DateTime to = end == 0 ? DateTime.MaxValue : end.UnixTimeStampToDateTime();
            List<(DateTime Time, double Price)> prices = _prices.TryGetValue(security, out var served) ? served : new List<(DateTime Time, double Price)>();
            lock (prices)
                return prices.Where(p => p.Time >= from && p.Time <= to).ToList();
        }

        /// <summary>A reply of the records, only the last count of them when start is -count.</summary>
        private static DataResponseV2 Last(Dictionary<string, string> request, List<DataRecord> records)
        {
            long.TryParse(Value(request, "start"), out long start);
            var reply = new DataResponseV2();
            reply.Records.AddRange(start < 0 ? records.Skip(Math.Max(0, records.Count + (int)start)) : records);
            return reply;
        }

        /// <summary>
        /// The bar of a time for a period id: the unit in the upper bits (0x1000 seconds, 0x2000
        /// minutes, 0x4000 days, 0x5000 weeks, 0x6000 months, 0x7000 years), the count of units in
        /// the low 12; the tick chart (2) one bar a price time, the trend (1) one a minute.
        /// </summary>
        private static long Slot(DateTime time, int period)
        {
            int count = Math.Max(1, period & 0xFFF);
            switch (period & 0xF000)
            {
                case 0x1000: return time.Ticks / TimeSpan.TicksPerSecond / count;
                case 0x2000: return time.Ticks / TimeSpan.TicksPerMinute / count;
                case 0x4000: return time.Ticks / TimeSpan.TicksPerDay / count;
                case 0x5000: return time.Ticks / TimeSpan.TicksPerDay / 7 / count; // day 0 is a Monday
                case 0x6000: return (time.Year * 12 + time.Month - 1) / count;
                case 0x7000: return time.Year / count;
                default: return period == 2 ? time.Ticks : time.Ticks / TimeSpan.TicksPerMinute;
            }
        }

        private DataRecord Record(Security security, IEnumerable<Field> fields)
        {
            var record = new DataRecord { Security = security };
            ConcurrentDictionary<Field, object> quote = _quotes[security];
            foreach (Field field in fields)
            {
                if (field.Equals(QuoteFields.full_code))
                    record.Values[field] = security.ToString();
                else if (quote.TryGetValue(field, out object value))
                    record.Values[field] = value;
            }
            return record;
        }

        private void LoadQuotes(string path)
        {
            List<string[]> rows = ReadCsv(path);
            QuoteField[] columns = rows[0].Select(FieldByName).ToArray();
            DateTime start = DateTime.Now;
            foreach (string[] row in rows.Skip(1))
            {
                var security = new Security(row[0], row[1]);
                var quote = new ConcurrentDictionary<Field, object>();
                for (int i = 2; i < row.Length; i++)
                    quote[columns[i]] = columns[i].DataType == FieldDataType.STRING ? row[i] : (object)double.Parse(row[i], System.Globalization.CultureInfo.InvariantCulture);
                _quotes[security] = quote;
                _order.Add(security);
                _prices[security] = new[] { QuoteFields.open, QuoteFields.high, QuoteFields.low, QuoteFields.latest }
                    .Where(quote.ContainsKey).Select(f => (start, (double)quote[f])).ToList();
            }
        }

        /// <summary>The QuoteFields member of a name (a data-file column or a console tick).</summary>
        public static QuoteField FieldByName(string name)
        {
            var property = typeof(QuoteFields).GetProperty(name);
            return (QuoteField)(property != null ? property.GetValue(null) : typeof(QuoteFields).GetField(name)?.GetValue(null));
        }

        private static Field ToField(string id) => new Field(uint.TryParse(id, out uint value) ? value : 0, string.Empty, FieldDataType.Double);

        private static List<string[]> ReadCsv(string path) =>
            File.ReadAllLines(path, Encoding.UTF8).Where(l => l.Trim().Length > 0).Select(l => l.Split(',').Select(c => c.Trim()).ToArray()).ToList();

        private static Dictionary<string, string> ParseKeyValues(string text) =>
            text.Split('&').Select(p => p.Split(new[] { '=' }, 2)).Where(p => p.Length == 2).GroupBy(p => p[0]).ToDictionary(g => g.Key, g => Uri.UnescapeDataString(g.Last()[1]));

        private static string Value(Dictionary<string, string> request, string key) => request.TryGetValue(key, out string value) ? value : string.Empty;

        private static IEnumerable<string> List(Dictionary<string, string> request, string key) => Value(request, key).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

        private static DataResponseV2 Text(string text) => new DataResponseV2 { Text = text };

        private static DataResponseV2 Error(int code, string message) => new DataResponseV2 { ErrorCode = code, ErrorMessage = message };

        private static string Md5Hex(string text)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
        }

        private class Subscription
        {
            /// <summary>A deal subscription (id=10121): pushed each fed latest, at its time.</summary>
            public bool Deals { get; set; }

            public Market Market { get; set; }

            public HashSet<string> Codes { get; set; }

            public HashSet<Field> Fields { get; set; }
        }

        private class Connection
        {
            private readonly SemaphoreSlim _writeLock = new SemaphoreSlim(1, 1);

            public Connection(TcpClient client)
            {
                Client = client;
                Stream = client.GetStream();
            }

            public TcpClient Client { get; }

            public Stream Stream { get; }

            /// <summary>The user the session logged in as; null before the login.</summary>
            public string UserId { get; set; }

            public ConcurrentDictionary<int, Subscription> Subscriptions { get; } = new ConcurrentDictionary<int, Subscription>();

            public async Task SendAsync(QuotePacket packet)
            {
                await _writeLock.WaitAsync().ConfigureAwait(false);
                try
                {
                    await packet.WriteToAsync(Stream).ConfigureAwait(false);
                }
                catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException)
                {
                }
                finally
                {
                    _writeLock.Release();
                }
            }
        }
    }
}
