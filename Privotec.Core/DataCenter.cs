using System.Net;
using System.Xml.Linq;
using Privotec.Core.Auth.V1;
using Privotec.Core.Protocols;
using Privotec.Util;

namespace Privotec.Core
{
    /// <summary>
    /// The terminal's connection to the quote servers. The services file
    /// (<c>workspace\Services.xml</c> beside the program) lists the server groups; each group gets
    /// a session that logs in with the user's token. Requests go to the first session on line
    /// (the main one, then the vice one); subscriptions stay with their session and are made again
    /// after it logs in anew; the monitor logs lost sessions in again.
    /// </summary>
    public class DataCenter
    {
        private const int MonitorPeriodMilliseconds = 3000;

        private readonly object _lock = new object();
        private readonly List<DataSession> _sessionsV2 = new List<DataSession>();
        private readonly List<DataSession> _sessionsV3 = new List<DataSession>();
        private XElement _configXml;
        private Timer _monitor;
        private int _monitoring;
        private bool _closing;

        public static DataCenter Current { get; } = new DataCenter();

        /// <summary>The services file the data centre reads when no configuration is set.</summary>
        public static string ConfigFilePath { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "workspace", "Services.xml");

        /// <summary>The program logs in at the test auth server (<c>&lt;Debug&gt;&lt;AuthTest enable="true"/&gt;</c>).</summary>
        public static bool IsAuthTest => (string)Current.ConfigXml?.Element("Debug")?.Element("AuthTest")?.Attribute("enable") == "true";

        /// <summary>The services file's content; read from <see cref="ConfigFilePath"/> on first use.</summary>
        public XElement ConfigXml
        {
            get
            {
                if (_configXml == null && File.Exists(ConfigFilePath))
                    _configXml = XElement.Load(ConfigFilePath);
                return _configXml;
            }
            set
            {
                // other server groups: the sessions of the earlier ones are closed and made anew on use
                _configXml = value;
                lock (_lock)
                {
                    foreach (DataSession session in _sessionsV2.Concat(_sessionsV3))
                        session.Close();
                    _sessionsV2.Clear();
                    _sessionsV3.Clear();
                }
            }
        }

        /// <summary>The token the sessions log in with.</summary>
        public AuthTokenV1 UserToken { get; set; }

        public string V2DefaultHeader => (string)ConfigXml?.Element("ServerGroupsV2")?.Attribute("default") ?? string.Empty;

        public string V3DefaultHeader => (string)ConfigXml?.Element("ServerGroupsV3")?.Attribute("default") ?? string.Empty;

        public IList<DataServerGroup> ServerGroupsV2 => ReadGroups("ServerGroupsV2");

        public IList<DataServerGroup> ServerGroupsV3 => ReadGroups("ServerGroupsV3");

        public bool IsM_hqMainOnlined => SessionAt(0)?.IsOnline == true;

        /// <summary>The vice session is the second group's; with one group, the main one.</summary>
        public bool IsM_hqViceOnlined => (SessionAt(1) ?? SessionAt(0))?.IsOnline == true;

        /// <summary>Stops the monitor logging lost sessions in again (after a kick).</summary>
        public bool IsStopAutoConnected { get; set; }

        /// <summary>The screen is locked; the monitor waits.</summary>
        public bool IsSessionLock { get; set; }

        /// <summary>The server's clock, as learnt at the last login.</summary>
        public DateTime ServerTimeV2 => DateTimeService.ServerTime;

        public IEnumerable<IDataSession> CurrentAllSessions
        {
            get
            {
                lock (_lock)
                    return _sessionsV2.Concat(_sessionsV3).ToList();
            }
        }

        /// <summary>A session came on line.</summary>
        public event Action Onlined;

        /// <summary>A session lost its connection.</summary>
        public event Action Offlined;

        /// <summary>The connection was lost (false) or is back (true).</summary>
        public event Action<bool> NotifyReconnetTip;

        /// <summary>The reconnect window is to be shown (false) or, once back on line, only hidden (true).</summary>
        public event Action<bool> ShowReconnetWindow;

        /// <summary>The server sends the user off line (text <c>action=kick...</c>).</summary>
        public event Action<DataResponse> KickUsers;

        /// <summary>A market was initialised for a new day (text <c>market=..&amp;timeindexday=..</c>).</summary>
        public event Action<DataResponse> MarketInitial;

        /// <summary>Logs every session in with <see cref="UserToken"/>; true when one came on line.</summary>
        public async Task<bool> TryStartAsync()
        {
            _closing = false;
            IsStopAutoConnected = false;
            List<DataSession> sessions = EnsureSessions();
            DataSessionLoginResult[] results = await Task.WhenAll(sessions.Select(s => LoginAsync(s, null))).ConfigureAwait(false);
            bool isOnline = results.Any(r => r.IsSuccess);
            if (isOnline)
                Onlined?.Invoke();
            return isOnline;
        }

        /// <summary>Starts logging lost sessions in again, every few seconds.</summary>
        public void StartSessionMonitor()
        {
            lock (_lock)
                _monitor = _monitor ?? new Timer(_ => _ = MonitorAsync(), null, MonitorPeriodMilliseconds, MonitorPeriodMilliseconds);
        }

        /// <summary>Stops the monitor and closes every session (at exit or logout); no event is raised.</summary>
        public void CloseAllOnlineSession()
        {
            _closing = true;
            lock (_lock)
            {
                _monitor?.Dispose();
                _monitor = null;
            }
            foreach (DataSession session in CurrentAllSessions.Cast<DataSession>())
                session.Close();
        }

        public IDataSession FindSessionByTags(string tags) => CurrentAllSessions.FirstOrDefault(s => s.Tags == tags);

        /// <summary>Logs the session of a group in at the server the user chose.</summary>
        public async Task<DataSessionLoginResult> ManuSwitchSession(string tags, IPEndPoint endPoint)
        {
            EnsureSessions();
            if (!(FindSessionByTags(tags) is DataSession session))
                return new DataSessionLoginResult { ErrorCode = DataSession.OfflineErrorCode, ErrorMessage = "no server group " + tags };
            DataSessionLoginResult result = await LoginAsync(session, endPoint).ConfigureAwait(false);
            if (result.IsSuccess)
                Onlined?.Invoke();
            return result;
        }

        public Task<DataResponseV2> RequestDataV2Async(string requestStr)
        {
            DataSession session = OnlineSession(false);
            return session == null ? Task.FromResult(Offline<DataResponseV2>()) : session.RequestAsync<DataResponseV2>(QuotePacketKind.RequestV2, requestStr);
        }

        public Task<DataResponseV3> RequestDataV3Async(string requestStr)
        {
            DataSession session = OnlineSession(true);
            return session == null ? Task.FromResult(Offline<DataResponseV3>()) : session.RequestAsync<DataResponseV3>(QuotePacketKind.RequestV3, requestStr);
        }

        /// <summary>
        /// A subscription, pushed to from now on. It stays with its session across reconnects;
        /// before any session exists the job is bad.
        /// </summary>
        public DataPushJob SubscribeDataV2Async(string subscibeString) => Subscribe(subscibeString, false);

        public DataPushJob SubscribeDataV3Async(string subscibeString) => Subscribe(subscibeString, true);

        public Task<IEnumerable<DataResponseV2>> RequestRealtimeV2(Security security, IEnumerable<QuoteField> fields)
            => RequestRealtimeV2(new[] { security }, fields);

        /// <summary>The snapshots of securities, one request per market.</summary>
        public async Task<IEnumerable<DataResponseV2>> RequestRealtimeV2(IEnumerable<Security> securities, IEnumerable<QuoteField> fields)
        {
            string datatype = DataCenterExtension.MakeKeyValues("datatype", fields.Distinct().Select(f => f.FieldID.ToString()));
            return await Task.WhenAll(securities.Where(Security.IsGood).GroupBy(s => s.Market).Select(g => RequestDataV2Async(DataCenterExtension.JoinKeyValuesV2(
                "id=" + DataCenterExtension.RealtimeRequestId, "market=" + g.Key, DataCenterExtension.MakeKeyValues("codelist", g.Select(s => s.Code.ToString())), datatype)))).ConfigureAwait(false);
        }

        /// <summary>Pushes of a security's realtime values (full_code always among them).</summary>
        public DataPushJob SubscribeRealtimeV2(Security security, IEnumerable<QuoteField> fields)
        {
            List<QuoteField> all = fields.ToList();
            if (all.IndexOf(QuoteFields.full_code) < 0)
                all.Add(QuoteFields.full_code);
            return SubscribeDataV2Async(DataCenterExtension.JoinKeyValuesV2("id=10001", "market=" + security.Market, "codelist=" + security.Code,
                DataCenterExtension.MakeKeyValues("datatype", all.Select(f => f.FieldID.ToString())), "adddelayinfo=1"));
        }

        /// <summary>The option values (greeks) of securities, one request per market.</summary>
        public async Task<IEnumerable<DataResponseV2>> RequestOptionArg(IEnumerable<Security> securities, IEnumerable<QuoteField> fields)
        {
            List<QuoteField> all = fields.ToList();
            if (all.IndexOf(QuoteFields.full_code) < 0)
                all.Add(QuoteFields.full_code);
            return await Task.WhenAll(securities.GroupBy(s => s.Market).Select(g => RequestDataV2Async(DataCenterExtension.JoinKeyValuesV2(
                "id=" + DataCenterExtension.RealtimeRequestId, "market=" + g.Key, DataCenterExtension.MakeKeyValues("codelist", g.Select(s => s.Code.ToString())),
                DataCenterExtension.MakeKeyValues("datatype", all.Select(f => f.FieldID.ToString())),
                DataCenterExtension.MakeKeyValues("extdatatype", all.Where(f => !f.Equals(QuoteFields.full_code)).Select(f => f.FieldID.ToString())),
                "extmod=shopt")))).ConfigureAwait(false);
        }

        public Task<DataResponseV2> RequestSortedCollectionV2(int block_id, SortArgs sort_args)
            => RequestDataV2Async(DataCenterExtension.JoinKeyValuesV2("id=7", "blockid=" + block_id.ToString("X"), "reqflag=blockserver",
                SortKeys(sort_args.begin, sort_args.count, sort_args.sort_by, sort_args.order)));

        /// <summary>Today's trading sessions of a security (json text).</summary>
        public Task<DataResponseV2> RequestTodayTimeInfoV2(Security security)
            => RequestDataV2Async(DataCenterExtension.JoinKeyValuesV2("id=209", "market=" + security.Market, "code=" + security.Code));

        /// <summary>The securities whose code or name matches a typed key.</summary>
        public Task<DataResponseV2> RequestQuerySecuritiesV2(string query_key)
            => RequestDataV2Async(DataCenterExtension.JoinKeyValuesV2("id=8", "pattern=" + query_key));

        /// <summary>Makes the subscriptions of a market again (after it was initialised for a new day).</summary>
        internal void Resubscribe(string market)
        {
            foreach (DataSession session in CurrentAllSessions.Cast<DataSession>())
                session.Resubscribe(text => text.Split('&').Contains("market=" + market));
        }

        private static string SortKeys(int begin, int count, Field sort_by, SortOrder order)
            => DataCenterExtension.JoinKeyValuesV2("sortbegin=" + begin, "sortcount=" + count, "sortid=" + sort_by?.FieldID, "sortorder=" + (order == SortOrder.desc ? "D" : "A"));

        private DataPushJob Subscribe(string text, bool isV3)
        {
            DataSession session = OnlineSession(isV3) ?? SessionAt(0);
            return session == null ? new BadPushJob() : session.Subscribe(text, isV3);
        }

        private DataSession SessionAt(int index)
        {
            lock (_lock)
                return index < _sessionsV2.Count ? _sessionsV2[index] : null;
        }

        /// <summary>The first session on line, a version-3 one first for a version-3 request.</summary>
        private DataSession OnlineSession(bool isV3)
        {
            lock (_lock)
                return (isV3 ? _sessionsV3.Concat(_sessionsV2) : _sessionsV2.Concat(_sessionsV3)).FirstOrDefault(s => s.IsOnline);
        }

        private static T Offline<T>() where T : DataResponse, new()
            => new T { ErrorCode = DataSession.OfflineErrorCode, ErrorMessage = "quote server off line" };

        private List<DataSession> EnsureSessions()
        {
            lock (_lock)
            {
                if (_sessionsV2.Count == 0 && _sessionsV3.Count == 0)
                {
                    _sessionsV2.AddRange(ServerGroupsV2.Select(NewSession));
                    _sessionsV3.AddRange(ServerGroupsV3.Select(NewSession));
                }
                return _sessionsV2.Concat(_sessionsV3).ToList();
            }
        }

        private DataSession NewSession(DataServerGroup group)
        {
            var session = new DataSession(group);
            session.Closed += Session_Closed;
            session.Noticed += Session_Noticed;
            return session;
        }

        private async Task<DataSessionLoginResult> LoginAsync(DataSession session, IPEndPoint endPoint)
        {
            AuthSessionInfo info = UserToken?.Info;
            if (info == null || info.IsBad)
                return new DataSessionLoginResult { ErrorCode = -100, ErrorMessage = "not authenticated" };
            DataSessionLoginResult result = await session.LoginAsync(
                $"userid={Uri.EscapeDataString(info.UserID)}&sessionid={Uri.EscapeDataString(info.SessionID)}&product={Uri.EscapeDataString(UserToken.ProductValue ?? string.Empty)}",
                endPoint).ConfigureAwait(false);
            if (result.IsSuccess && long.TryParse(new AuthReply(result.Text, 0, null).GetValue("servertime", string.Empty), out long serverTime))
                DateTimeService.SetServerTime(serverTime.UnixTimeStampToDateTime());
            return result;
        }

        private async Task MonitorAsync()
        {
            if (IsStopAutoConnected || IsSessionLock || _closing || Interlocked.Exchange(ref _monitoring, 1) == 1)
                return;
            try
            {
                bool isBack = false;
                foreach (DataSession session in CurrentAllSessions.Cast<DataSession>().Where(s => !s.IsOnline))
                    isBack |= (await LoginAsync(session, null).ConfigureAwait(false)).IsSuccess;
                if (isBack && !_closing)
                {
                    Onlined?.Invoke();
                    NotifyReconnetTip?.Invoke(true);
                    ShowReconnetWindow?.Invoke(true);
                }
            }
            finally
            {
                Interlocked.Exchange(ref _monitoring, 0);
            }
        }

        private void Session_Closed(DataSession session)
        {
            if (_closing)
                return;
            Offlined?.Invoke();
            NotifyReconnetTip?.Invoke(false);
            ShowReconnetWindow?.Invoke(false);
        }

        private void Session_Noticed(DataSession session, QuotePacket packet)
        {
            switch (packet.Kind)
            {
                case QuotePacketKind.Kick:
                    KickUsers?.Invoke(packet.AsResponse<DataResponseV2>());
                    break;
                case QuotePacketKind.MarketInitial:
                    MarketInitial?.Invoke(packet.AsResponse<DataResponseV2>());
                    break;
                case QuotePacketKind.CodeUpdate:
                    ConsoleEvents.InvokeCodeUpdatePushEvent(packet.AsResponse<DataResponseV2>().AsString());
                    break;
            }
        }

        private IList<DataServerGroup> ReadGroups(string name)
            => ConfigXml?.Element(name)?.Elements("ServerGroup").Select(DataServerGroup.Parse).ToList() ?? new List<DataServerGroup>();

        /// <summary>The job of a subscription no session could take: it never pushes.</summary>
        private class BadPushJob : DataPushJob
        {
            public BadPushJob() : base(string.Empty)
            {
            }
        }
    }
}
