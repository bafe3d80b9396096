// Part of the Kingstar stand-in (the KSFT market-data API wrapper, namespace KSFT): the market-data
// front, kept in memory. A front address is served once KingstarQuoteFront.Serve(address) has
// been called; KSFTMDAdapter connects only to served addresses. Feed(tick) moves the instrument's
// last price at the trading counters (KingstarCounter) and sends the tick to every logged-in
// session subscribed to it (instrument ids with four-digit months, as the API takes them).
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace KSFT
{
    public class KingstarQuoteFront
    {
        private static readonly ConcurrentDictionary<string, KingstarQuoteFront> Fronts = new ConcurrentDictionary<string, KingstarQuoteFront>();

        private readonly List<KSFTMDAdapter> _sessions = new List<KSFTMDAdapter>();

        public static KingstarQuoteFront Serve(string address) { return Fronts.GetOrAdd(address, _ => new KingstarQuoteFront()); }

        internal static KingstarQuoteFront Find(string address)
        {
            return address != null && Fronts.TryGetValue(address, out var front) ? front : null;
        }

        public void Feed(ThostFtdcDepthMarketDataField tick)
        {
            KingstarCounter.Move(tick.InstrumentID, tick.LastPrice);
            List<KSFTMDAdapter> to;
            lock (_sessions)
                to = _sessions.Where(s => s.IsSubscribed(tick.InstrumentID)).ToList();
            foreach (var session in to)
                session.Deliver((ThostFtdcDepthMarketDataField)typeof(object).GetMethod("MemberwiseClone", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(tick, null));
        }

        internal void Join(KSFTMDAdapter session)
        {
            lock (_sessions)
                if (!_sessions.Contains(session))
                    _sessions.Add(session);
        }

        internal void Leave(KSFTMDAdapter session)
        {
            lock (_sessions)
                _sessions.Remove(session);
        }
    }
}
