// Stand-in for the CTP managed market-data API (Ctp.Core): the market-data front, kept in memory.
// A front address is served once CtpQuoteFront.Serve(address) has been called; Quoter connects
// only to served addresses. Feed(tick) keeps the instrument's latest tick and sends it to every
// logged-in session subscribed to it; a new subscription first gets the latest tick held.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Ctp.Core
{
    public class CtpQuoteFront
    {
        private static readonly ConcurrentDictionary<string, CtpQuoteFront> fronts = new ConcurrentDictionary<string, CtpQuoteFront>();

        private readonly Dictionary<string, RtnDepthMarketResponseData> latest = new Dictionary<string, RtnDepthMarketResponseData>();
        private readonly List<Quoter> sessions = new List<Quoter>();

        public static CtpQuoteFront Serve(string address)
        {
            return fronts.GetOrAdd(address, _ => new CtpQuoteFront());
        }

        public static CtpQuoteFront Find(string address)
        {
            return address != null && fronts.TryGetValue(address, out var front) ? front : null;
        }

        /// <summary>
        /// Publishes a tick: kept as the instrument's latest and sent to its subscribers.
        /// </summary>
        public void Feed(RtnDepthMarketResponseData tick)
        {
            List<Quoter> to;
            lock (this)
            {
                latest[tick.InstrumentID] = tick;
                to = sessions.Where(s => s.IsSubscribed(tick.InstrumentID)).ToList();
            }
            foreach (var s in to)
            {
                s.Deliver(tick);
            }
        }

        internal void Join(Quoter quoter)
        {
            lock (this)
            {
                if (!sessions.Contains(quoter))
                {
                    sessions.Add(quoter);
                }
            }
        }

        internal void Leave(Quoter quoter)
        {
            lock (this)
            {
                sessions.Remove(quoter);
            }
        }

        internal RtnDepthMarketResponseData Latest(string instrumentID)
        {
            lock (this)
            {
                return latest.TryGetValue(instrumentID, out var tick) ? tick : null;
            }
        }
    }
}
