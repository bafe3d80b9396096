using Privotec.Core;

namespace Privotec.Sdk
{
    /// <summary>
    /// The futures watch list's filter of a window (its widget, layout hash and small-window
    /// state name it): the markets it shows and the single codes it shows besides. Nothing
    /// sets a window's filter, so every window shows the futures markets and no extra code.
    /// </summary>
    public class FuturesWatchListFilterManager
    {
        private static readonly FuturesWatchListFilterManager Instance = new FuturesWatchListFilterManager();

        public static FuturesWatchListFilterManager GetInstance() => Instance;

        public HashSet<Market> GetFilterMarketSets(string ownerWindowId, bool isDiyWidget, string hashCode, bool isFuturesSmallWindow)
            => new HashSet<Market>(MarketTypeExtension.FlightMarketList.Where(m => m.IsFuturesSelf()));

        public HashSet<string> GetSpecialCodeSet(string ownerWindowId, bool isDiyWidget, string hashCode, bool isFuturesSmallWindow)
            => new HashSet<string>();
    }
}
