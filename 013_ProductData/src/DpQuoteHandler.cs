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
            return dic;
        }

        public async Task<DataPushJob?> SubscribeV3Async(string subscibeString)
        {
            var dic = DataCenter.Current.SubscribeDataV3Async(subscibeString);

            return dic;
        }

        /// <summary>
        /// Unsubscribe and push raising are not supported here and throw NotImplementedException.
        /// </summary>
        public Task UnSubscribeQuote(string ID)
        {
            throw new NotImplementedException();
        }

        public void RaisePushJob(string pushID, DataResponse dataResponse)
        {
            throw new NotImplementedException();
        }
    }
}
