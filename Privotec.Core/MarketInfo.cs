namespace Privotec.Core
{
    /// <summary>
    /// Fixed properties of a market: its numeric id in the old quote protocol (0 for markets that
    /// only have a market string), the price decimals and the shares in one trading unit.
    /// </summary>
    public sealed class MarketInfo
    {
        private static readonly Dictionary<string, MarketInfo> _infos = new Dictionary<string, MarketInfo>();
        private static readonly Dictionary<int, string> _byOldId = new Dictionary<int, string>();
        private static readonly Dictionary<string, string> _parents = new Dictionary<string, string>
        {
            { "USHT", "USHA" }, { "USHP", "USHA" }, { "USZP", "USZA" }, { "USOO", "USHA" }, { "UZOO", "USZA" },
        };

        static MarketInfo()
        {
            // Stock markets trade in lots of 100 shares; funds and B shares quote to 3 decimals.
            foreach (string m in new[] { "USHA", "USZA", "USHT", "USZP", "USHP", "USHC", "USZC", "USTA", "USTB", "USTT" })
                Register(new MarketInfo(m, 0, 2, 100));
            foreach (string m in new[] { "USHB", "USZB", "USHJ", "USZJ" })
                Register(new MarketInfo(m, 0, 3, 100));
        }

        private MarketInfo(string market, int oldId, uint decimalDigits, uint shareCountPerUnit)
        {
            Market = market;
            OldID = oldId;
            DecimalDigits = decimalDigits;
            ShareCountPerUnit = shareCountPerUnit;
        }

        private string Market { get; }

        /// <summary>The market's numeric id in the old quote protocol; 0 when it has none.</summary>
        public int OldID { get; }

        /// <summary>Decimal places of the market's prices.</summary>
        public uint DecimalDigits { get; }

        /// <summary>Shares (or contracts) in one trading unit.</summary>
        public uint ShareCountPerUnit { get; }

        /// <summary>Adds or replaces a market's properties.</summary>
        private static void Register(MarketInfo info)
        {
            lock (_infos)
            {
                _infos[info.Market] = info;
                if (info.OldID != 0)
                    _byOldId[info.OldID] = info.Market;
            }
        }

        /// <summary>
        /// The properties of a market; null for an empty market string, defaults (no old id,
        /// 2 decimals, unit 1) for a market not registered.
        /// </summary>
        internal static MarketInfo Get(string market)
        {
            if (string.IsNullOrEmpty(market))
                return null;
            lock (_infos)
            {
                if (_infos.TryGetValue(market, out MarketInfo info))
                    return info;
            }
            return new MarketInfo(market, 0, 2, 1);
        }

        internal static string GetMarketByOldId(int oldId)
        {
            lock (_infos)
            {
                return oldId != 0 && _byOldId.TryGetValue(oldId, out string m) ? m : null;
            }
        }

        internal static string GetParent(string market)
        {
            return market != null && _parents.TryGetValue(market, out string p) ? p : null;
        }
    }
}
