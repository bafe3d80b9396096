using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;

namespace Privotec.Core.Protocols
{
    /// <summary>
    /// A TCP connection of the data centre to a server of one group: numbered requests matched to
    /// their replies, subscriptions whose pushes go to their jobs (sent again after a new login),
    /// and the server's own notices (kick, market initialised, code update).
    /// </summary>
    public class DataSession : IDataSession
    {
        /// <summary>The error code of a request made while the session is off line.</summary>
        public const int OfflineErrorCode = -2;

        private readonly ConcurrentDictionary<int, TaskCompletionSource<QuotePacket>> _waiting = new ConcurrentDictionary<int, TaskCompletionSource<QuotePacket>>();
        private readonly ConcurrentDictionary<int, SessionPushJob> _jobs = new ConcurrentDictionary<int, SessionPushJob>();
        private readonly SemaphoreSlim _writeLock = new SemaphoreSlim(1, 1);
        private TcpClient _client;
        private Stream _stream;
        private int _number;

        public DataSession(DataServerGroup group)
        {
            Group = group;
        }

        public DataServerGroup Group { get; }

        public string Tags => string.Join(",", Group.ServiceTags);

        public IPEndPoint ConnectedEndPoint { get; private set; }

        public bool IsOnline => ConnectedEndPoint != null;

        /// <summary>How long a request waits for its reply before it times out.</summary>
        public int TimeoutMilliseconds { get; set; } = 10000;

        /// <summary>Raised when an on-line session loses its connection.</summary>
        public event Action<DataSession> Closed;

        /// <summary>Raised for each notice of the server (kick, market initialised, code update).</summary>
        public event Action<DataSession, QuotePacket> Noticed;

        public List<DataPushJob> GetAllPushjobs() => _jobs.Values.Cast<DataPushJob>().ToList();

        /// <summary>Opens the connection to one server, without logging in.</summary>
        public async Task<bool> ConnectAsync(IPEndPoint endPoint)
        {
            Close(false);
            var client = new TcpClient();
            try
            {
                Task connect = client.ConnectAsync(endPoint.Address, endPoint.Port);
                if (await Task.WhenAny(connect, Task.Delay(TimeoutMilliseconds)).ConfigureAwait(false) != connect || connect.IsFaulted)
                {
                    client.Close();
                    return false;
                }
            }
            catch (Exception)
            {
                client.Close();
                return false;
            }
            _client = client;
            _stream = client.GetStream();
            _ = ReadLoopAsync(client, _stream);
            return true;
        }

        /// <summary>
        /// Logs in to the first server of the group (or <paramref name="endPoint"/>) that accepts
        /// <paramref name="loginText"/>, then subscribes the session's jobs there again.
        /// </summary>
        public async Task<DataSessionLoginResult> LoginAsync(string loginText, IPEndPoint endPoint = null)
        {
            var result = new DataSessionLoginResult { ErrorCode = OfflineErrorCode, ErrorMessage = "no server of group " + Tags + " answered" };
            foreach (IPEndPoint candidate in endPoint != null ? new[] { endPoint } : Group.EndPoints)
            {
                if (!await ConnectAsync(candidate).ConfigureAwait(false))
                    continue;
                DataResponseV2 reply = await RequestAsync<DataResponseV2>(QuotePacketKind.Login, loginText).ConfigureAwait(false);
                result = new DataSessionLoginResult { IsSuccess = !reply.IsBad, ErrorCode = reply.ErrorCode, ErrorMessage = reply.ErrorMessage, Text = reply.AsString() };
                if (!result.IsSuccess)
                {
                    Close(false);
                    continue;
                }
                ConnectedEndPoint = candidate;
                foreach (var pair in _jobs.ToList())
                {
                    _jobs.TryRemove(pair.Key, out _);
                    SendSubscribe(pair.Value);
                }
                break;
            }
            return result;
        }

        /// <summary>
        /// Sends a request and waits for its reply; off line or without a reply in time, the reply
        /// is bad (<see cref="OfflineErrorCode"/>, or the time-out code).
        /// </summary>
        public async Task<T> RequestAsync<T>(QuotePacketKind kind, string text) where T : DataResponse, new()
        {
            Stream stream = _stream;
            if (stream == null)
                return new T { ErrorCode = OfflineErrorCode, ErrorMessage = "quote session off line" };
            int number = Interlocked.Increment(ref _number);
            var waiting = new TaskCompletionSource<QuotePacket>(TaskCreationOptions.RunContinuationsAsynchronously);
            _waiting[number] = waiting;
            try
            {
                await WriteAsync(stream, new QuotePacket(number, kind, text)).ConfigureAwait(false);
                if (await Task.WhenAny(waiting.Task, Task.Delay(TimeoutMilliseconds)).ConfigureAwait(false) != waiting.Task)
                    return new T { ErrorCode = -1, ErrorMessage = "request timed out" };
                QuotePacket reply = await waiting.Task.ConfigureAwait(false);
                return reply == null ? new T { ErrorCode = OfflineErrorCode, ErrorMessage = "quote session closed" } : reply.AsResponse<T>();
            }
            catch (IOException ex)
            {
                return new T { ErrorCode = OfflineErrorCode, ErrorMessage = ex.Message };
            }
            finally
            {
                _waiting.TryRemove(number, out _);
            }
        }

        /// <summary>
        /// A subscription: its job gets the server's pushes from now on, and again after each new
        /// login, until it is stopped.
        /// </summary>
        public DataPushJob Subscribe(string text, bool isV3)
        {
            var job = new SessionPushJob(this, text, isV3);
            SendSubscribe(job);
            return job;
        }

        /// <summary>Ends the matching subscriptions at the server and makes them again, for fresh data.</summary>
        public void Resubscribe(Func<string, bool> match)
        {
            foreach (SessionPushJob job in _jobs.Values.Where(j => match(j.Text)).ToList())
            {
                Unsubscribe(job);
                SendSubscribe(job);
            }
        }

        private void SendSubscribe(SessionPushJob job)
        {
            job.Number = Interlocked.Increment(ref _number);
            _jobs[job.Number] = job;
            Stream stream = _stream;
            if (stream != null)
                _ = WriteAsync(stream, new QuotePacket(job.Number, job.IsV3 ? QuotePacketKind.SubscribeV3 : QuotePacketKind.SubscribeV2, job.Text));
        }

        private void Unsubscribe(SessionPushJob job)
        {
            if (!_jobs.TryRemove(job.Number, out _))
                return;
            Stream stream = _stream;
            if (stream != null)
                _ = WriteAsync(stream, new QuotePacket(Interlocked.Increment(ref _number), QuotePacketKind.Unsubscribe, job.Number.ToString()));
        }

        /// <summary>Ends the connection; a session that was on line raises <see cref="Closed"/>.</summary>
        public void Close() => Close(true);

        private void Close(bool raise)
        {
            bool wasOnline = IsOnline;
            ConnectedEndPoint = null;
            _stream = null;
            _client?.Close();
            _client = null;
            foreach (var pair in _waiting.ToList())
                pair.Value.TrySetResult(null);
            if (raise && wasOnline)
                Closed?.Invoke(this);
        }

        private async Task WriteAsync(Stream stream, QuotePacket packet)
        {
            await _writeLock.WaitAsync().ConfigureAwait(false);
            try
            {
                await packet.WriteToAsync(stream).ConfigureAwait(false);
            }
            catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException)
            {
            }
            finally
            {
                _writeLock.Release();
            }
        }

        private async Task ReadLoopAsync(TcpClient client, Stream stream)
        {
            try
            {
                QuotePacket packet;
                while ((packet = await QuotePacket.ReadFromAsync(stream).ConfigureAwait(false)) != null)
                {
                    switch (packet.Kind)
                    {
                        case QuotePacketKind.Reply:
                            if (_waiting.TryGetValue(packet.Number, out var waiting))
                                waiting.TrySetResult(packet);
                            break;
                        case QuotePacketKind.Push:
                            if (_jobs.TryGetValue(packet.Number, out SessionPushJob job))
                                job.Push(job.IsV3 ? (DataResponse)packet.AsResponse<DataResponseV3>() : packet.AsResponse<DataResponseV2>());
                            break;
                        default:
                            Noticed?.Invoke(this, packet);
                            break;
                    }
                }
            }
            catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException || ex is InvalidDataException)
            {
            }
            if (_client == client)
                Close(true);
        }

        /// <summary>A subscription of a session; stopping it ends the subscription at the server.</summary>
        private class SessionPushJob : DataPushJob
        {
            private readonly DataSession _session;

            public SessionPushJob(DataSession session, string text, bool isV3)
            {
                _session = session;
                Text = text;
                IsV3 = isV3;
            }

            public string Text { get; }

            public bool IsV3 { get; }

            public int Number { get; set; }

            public override void Stop()
            {
                base.Stop();
                _session.Unsubscribe(this);
            }
        }
    }
}
