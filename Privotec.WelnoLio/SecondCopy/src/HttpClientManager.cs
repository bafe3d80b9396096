using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Collections.Concurrent;

namespace Privotec.WelnoLio
{
    /// <summary>
    /// Caches up to 5 HttpClients keyed by base Uri. Reaching 5 clears the cache; clients already
    /// handed out stay usable.
    /// </summary>
    public class HttpClientManager
    {
        private static HttpClientManager core = null;

        public static HttpClientManager Instance
        {
            get
            {
                if (core == null)
                {
                    lock (clientLock)
                    {
                        if (core == null)
                        {
                            core = new HttpClientManager();
                        }
                    }
                }

                return core;
            }
        }

        ConcurrentDictionary<Uri, HttpClient> Clients = new ConcurrentDictionary<Uri, HttpClient>();
        private object locker = new Object();
        private static object clientLock = new Object();

        public HttpClient MakeClient(Uri baseUri)
        {
            lock (locker)
            {
                // The GetOrAdd call below runs outside this lock, so a client just added may be
                // dropped from the cache by another thread's purge.
                if (Clients.Count >= 5)
                {
                    Clients.Clear();
                }
            }
            // The factory captures baseUri, not its uri argument; both are equal here.
            return Clients.GetOrAdd(baseUri, (uri) => new HttpClient() { BaseAddress = baseUri });
        }
    }
}
