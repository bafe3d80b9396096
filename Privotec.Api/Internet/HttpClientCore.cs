using System.Collections.Concurrent;

namespace Privotec.Api.Internet
{
    /// <summary>
    /// Hands out one shared HttpClient per base address.
    /// </summary>
    public class HttpClientCore
    {
        private static readonly HttpClientCore core = new HttpClientCore();

        private readonly ConcurrentDictionary<Uri, HttpClient> clients = new ConcurrentDictionary<Uri, HttpClient>();

        public static HttpClientCore getInstance()
        {
            return core;
        }

        /// <summary>
        /// The client whose BaseAddress is baseUri; callers that change its default headers change
        /// them for every later caller of the same address.
        /// </summary>
        public HttpClient MakeClient(Uri baseUri)
        {
            return clients.GetOrAdd(baseUri, uri => new HttpClient { BaseAddress = uri });
        }
    }
}
