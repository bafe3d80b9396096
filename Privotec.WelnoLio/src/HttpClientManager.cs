/*
 * Caches one HttpClient per base URI behind a lazily created shared instance, and empties the
 * cache once it holds five entries so it stays small.
 */
using System;
using System.Collections.Concurrent;
using System.Net.Http;

namespace Privotec.WelnoLio
{
    public class HttpClientManager
    {
        static object clientLock = new object();

        static HttpClientManager core = null;
        
        /// <summary>
        /// Double-checked locking: the outer check skips the lock once core is set, and the inner
        /// check stops two threads that both saw null from each creating an instance.
        /// </summary>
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

        private ConcurrentDictionary<Uri, HttpClient> Clients = new ConcurrentDictionary<Uri, HttpClient>();
        private object locker = new object();

        public HttpClientManager()
        {

        }

        // 最多维持 5 个 Clients
        public HttpClient MakeClient(Uri baseUri)
        {
            lock (locker)
            {
                // At the cap the cache is emptied; the clients callers still hold stay usable.
                if (Clients.Count >= 5)
                {
                    Clients.Clear();
                }
            }

            // Returns the cached client for an equal Uri, or else a new one; for example, with
            // five URIs cached, a sixth clears the cache and becomes its only entry.
            return Clients.GetOrAdd(baseUri, uri =>
            {
                return new HttpClient
                {
                    BaseAddress = baseUri,
                };
            });
        }
    }
}
