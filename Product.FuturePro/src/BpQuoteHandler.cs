/*
 * Sends quote requests and subscriptions to the data process over the shared-memory IPC channel
 * and turns the replies back into DataResponse objects. A request awaits one reply and unpacks it,
 * answering a timeout or empty body with an error response instead of throwing. A subscription
 * reads a job id from the reply and registers a RemotePushJob in a static table shared by all
 * instances, where the static HandlePush finds it for each push.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Text;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Interface;
using Privotec.Util.IPC;

namespace Product.FuturePro
{
    /// <summary>
    /// Quote requests of a window process: each goes as text to the data process
    /// (DataProcessMessageHub's QuoteRequestV2/V3 and QuoteSubscribeV2/V3), which answers with the
    /// reply packed as a BinaryPack; a subscription's pushes come back tagged with its 36-byte job
    /// id and are handed to the job here (RaisePushJob).
    /// </summary>
    public class BpQuoteHandler : IQuoteRequestHandler
    {
        private const int TimeOut = 10000;

        /// <summary>The subscriptions of this process by job id; pushes find their job here.</summary>
        private static readonly ConcurrentDictionary<string, DataPushJob> _pushJobs = new ConcurrentDictionary<string, DataPushJob>();

        public Task<DataResponseV2> RequestV2Async(string requestStr) => RequestAsync<DataResponseV2>(IPCDataType.QuoteRequestV2, requestStr);

        public Task<DataResponseV3> RequestV3Async(string requestStr) => RequestAsync<DataResponseV3>(IPCDataType.QuoteRequestV3, requestStr);

        public Task<DataPushJob> SubscribeV2Async(string subscibeString) => SubscribeAsync(IPCDataType.QuoteSubscribeV2, subscibeString);

        public Task<DataPushJob> SubscribeV3Async(string subscibeString) => SubscribeAsync(IPCDataType.QuoteSubscribeV3, subscibeString);

        public async Task UnSubscribeQuote(string ID)
        {
            // An empty id, or one already removed, returns here; because the job leaves the table
            // before Stop runs, the UnSubscribeQuote call made from RemotePushJob.Stop ends at
            // this check instead of looping.
            if (string.IsNullOrEmpty(ID) || !_pushJobs.TryRemove(ID, out var job))
            {
                return;
            }
            job.Stop();
            await Request(IPCDataType.QuoteUnSubscribe, ID).ConfigureAwait(false);
        }

        public void RaisePushJob(string pushID, DataResponse dataResponse) => Raise(pushID, dataResponse);

        private static void Raise(string pushID, DataResponse dataResponse)
        {
            if (_pushJobs.TryGetValue(pushID, out var job))
            {
                job.Push(dataResponse);
            }
        }

        /// <summary>
        /// A push from the data process: the job id (36 bytes, zero-padded), then the packed reply.
        /// </summary>
        public static void HandlePush(MsgContent msg)
        {
            var body = msg.Body;
            if (body.Count < 36)
            {
                return;
            }
            // Example: an id of 30 characters followed by 6 zero bytes decodes to the 30-character
            // string.
            var pushId = Encoding.UTF8.GetString(body.Array, body.Offset, 36).TrimEnd('\0');
            // The rest is copied into its own array because Unpack reads from index 0; a body of
            // exactly 36 bytes gives an empty pack.
            var pack = new byte[body.Count - 36];
            Buffer.BlockCopy(body.Array, body.Offset + 36, pack, 0, pack.Length);
            DataResponse response = msg.Header.DataType == (int)IPCDataType.V2ReceiverQuoteSubscribe
                ? Unpack<DataResponseV3>(pack)
                : Unpack<DataResponseV2>(pack);
            // A push whose id has no registered job is dropped.
            Raise(pushId, response);
        }

        private async Task<T> RequestAsync<T>(IPCDataType dataType, string requestStr) where T : DataResponse, new()
        {
            var reply = await Request(dataType, requestStr).ConfigureAwait(false);
            // A timeout or empty body becomes a new T with ErrorCode -1 and a fixed error message,
            // so callers check ErrorCode rather than catch.
            if (reply.IsTimeOutResponse || reply.Body.Count == 0)
            {
                return new T { ErrorCode = -1, ErrorMessage = "请求超时" };
            }
            return Unpack<T>(reply.Body.ToArray());
        }

        private async Task<DataPushJob> SubscribeAsync(IPCDataType dataType, string subscibeString)
        {
            var reply = await Request(dataType, subscibeString).ConfigureAwait(false);
            // On timeout the id is empty; the job is still returned, but it enters the table only
            // when its base does not mark it IsBad, and a repeated id replaces the earlier job.
            var jobId = reply.IsTimeOutResponse ? string.Empty : Encoding.UTF8.GetString(reply.Body.ToArray());
            var job = new RemotePushJob(jobId, this);
            if (!job.IsBad)
            {
                _pushJobs[jobId] = job;
            }
            return job;
        }

        /// <summary>
        /// Each request draws a fresh id from the dispatcher's shared counter with Interlocked, so
        /// concurrent calls don't collide; null text is sent as zero bytes.
        /// </summary>
        private static Task<MsgContent> Request(IPCDataType dataType, string text) =>
            SharedMemoryIPCChannel.IPCRequestAsync(new IPCDataRequest
            {
                DstID = IPCMessageDispatcher.DataAppPID,
                DataType = dataType,
                RequestID = Interlocked.Increment(ref IPCMessageDispatcher.RequestID),
                Content = Encoding.UTF8.GetBytes(text ?? string.Empty),
                TimeOut = TimeOut,
                CreatedQpc = Stopwatch.GetTimestamp(),
            });

        private static T Unpack<T>(byte[] pack) where T : DataResponse, new()
        {
            // Strips the BinaryPack head: with head length H, a pack of H+10 bytes yields its last
            // 10 bytes; a shorter pack yields an empty body, and Min keeps the copy offset inside
            // the array.
            var head = BinaryPack.GarvitiaHeadLength;
            var body = new byte[Math.Max(0, pack.Length - head)];
            Buffer.BlockCopy(pack, Math.Min(head, pack.Length), body, 0, body.Length);
            return DataResponse.FromBody<T>(body);
        }

        /// <summary>A subscription held by the data process; stopping it unsubscribes there.</summary>
        private sealed class RemotePushJob : DataPushJob
        {
            private readonly BpQuoteHandler _owner;

            public RemotePushJob(string id, BpQuoteHandler owner) : base(id)
            {
                _owner = owner;
            }

            public override void Stop()
            {
                // The base stop runs first; the unsubscribe task is started and not awaited, so
                // its outcome is not observed here.
                base.Stop();
                _ = _owner.UnSubscribeQuote(ID);
            }
        }
    }
}
