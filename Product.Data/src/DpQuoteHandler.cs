using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Interface;
using Privotec.Util;

namespace Product.Data
{
    /// <summary>
    /// Forwards quote requests and subscriptions to the shared DataCenter instance; it adds no
    /// caching or retries.
    /// </summary>
    public class DpQuoteHandler : IQuoteRequestHandler
    {
        /// <summary>
        /// The push jobs handed out, by ID, so an unsubscribe or a raised push can find its job.
        /// </summary>
        private readonly System.Collections.Concurrent.ConcurrentDictionary<string, DataPushJob> _pushJobs = new();

        public async Task<DataResponseV2> RequestV2Async(string requestStr)
        {
            return await DataCenter.Current.RequestDataV2Async(requestStr).ConfigureAwait(false);
        }

        public async Task<DataResponseV3> RequestV3Async(string requestStr)
        {
            return await DataCenter.Current.RequestDataV3Async(requestStr);
        }

        /// <summary>
        /// Has no await, so the compiler warns, and it runs synchronously, returning the DataCenter
        /// result directly.
        /// </summary>
        public async Task<DataPushJob?> SubscribeV2Async(string subscibeString)
        {
            var dic = DataCenter.Current.SubscribeDataV2Async(subscibeString);
            return Keep(dic);
        }

        public async Task<DataPushJob?> SubscribeV3Async(string subscibeString)
        {
            var dic = DataCenter.Current.SubscribeDataV3Async(subscibeString);

            return Keep(dic);
        }

        private DataPushJob Keep(DataPushJob job)
        {
            if (job != null && !job.IsBad)
                _pushJobs[job.ID] = job;
            return job;
        }

        /// <summary>
        /// Stops the job with this ID and forgets it; an unknown ID does nothing.
        /// </summary>
        public Task UnSubscribeQuote(string ID)
        {
            if (ID != null && _pushJobs.TryRemove(ID, out var job))
                job.Stop();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Hands the response to the subscribers of the job with this ID; an unknown ID drops it.
        /// </summary>
        public void RaisePushJob(string pushID, DataResponse dataResponse)
        {
            if (pushID != null && _pushJobs.TryGetValue(pushID, out var job))
                job.Push(dataResponse);
        }
    }
}
