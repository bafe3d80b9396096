/*
 * Sends V2 and V3 quote requests and subscriptions as strings, returning responses or push jobs.
 * It also unsubscribes by id and raises a push job's data by push id.
 */
using System.Windows;
using System.Threading.Tasks;
using Privotec.Core.Protocols;

namespace Privotec.Interface
{
    public interface IQuoteRequestHandler
    {
        Task<DataResponseV2> RequestV2Async(string requestStr);

        Task<DataResponseV3> RequestV3Async(string requestStr);

        Task<DataPushJob> SubscribeV2Async(string subscibeString);

        Task<DataPushJob> SubscribeV3Async(string subscibeString);

        Task UnSubscribeQuote(string ID);

        void RaisePushJob(string pushID, DataResponse dataResponse);
    }
}
