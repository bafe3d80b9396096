namespace Privotec.Core
{
    /// <summary>
    /// A quote market, named by its market string ("USHA", "UCFD", ...). Markets compare by that
    /// string; parsing the same string twice gives equal markets.
    /// </summary>
    public sealed class Market : IEquatable<Market>
    {
        private readonly string _name;

        /// <summary>The market that stands for "no market"; its string is empty.</summary>
        public static readonly Market BadMarket = new Market(string.Empty);

        private Market(string name)
        {
            _name = name ?? string.Empty;
        }

        /// <summary>
        /// Parses a market string. Null, empty or blank text gives <see cref="BadMarket"/>;
        /// other text is trimmed and upper-cased.
        /// </summary>
        public static Market Parse(string market)
        {
            if (string.IsNullOrWhiteSpace(market))
                return BadMarket;
            return new Market(market.Trim().ToUpperInvariant());
        }

        /// <summary>
        /// The market that a numeric (old protocol) market id names, or <see cref="BadMarket"/>
        /// when no known market carries that id.
        /// </summary>
        public static Market ParseFromOldID(int oldId)
        {
            string name = MarketInfo.GetMarketByOldId(oldId);
            return name == null ? BadMarket : new Market(name);
        }

        /// <summary>As <see cref="ParseFromOldID(int)"/>, from the id's text; unparsable text gives BadMarket.</summary>
        public static Market ParseFromOldID(string oldId)
        {
            return int.TryParse(oldId?.Trim(), out int id) ? ParseFromOldID(id) : BadMarket;
        }

        /// <summary>A market is bad when its string is empty.</summary>
        public bool IsBad => _name.Length == 0;

        public static bool IsNullOrBad(Market market)
        {
            return market == null || market._name.Length == 0;
        }

        /// <summary>True when this market equals one of <paramref name="markets"/>.</summary>
        public bool IsOneOf(params Market[] markets)
        {
            if (markets == null)
                return false;
            foreach (Market m in markets)
            {
                if (Equals(m))
                    return true;
            }
            return false;
        }

        /// <summary>The market's fixed properties (old id, decimals, unit).</summary>
        public MarketInfo Info => MarketInfo.Get(_name);

        /// <summary>
        /// The market that this one belongs to: an option, bond or risk sub-market's exchange market
        /// ("USHT" belongs to "USHA"); a market that is its own parent returns itself.
        /// </summary>
        public Market ParentMarket
        {
            get
            {
                string parent = MarketInfo.GetParent(_name);
                return parent == null ? this : new Market(parent);
            }
        }

        /// <summary>
        /// The market as the numeric-id protocol names it: the old id where the market has one,
        /// else the market string.
        /// </summary>
        public string OldIdOrNewMarket => this.IsNewMarket() ? _name : Info.OldID.ToString();

        public bool Equals(Market other)
        {
            return !ReferenceEquals(other, null) && string.Equals(_name, other._name, StringComparison.Ordinal);
        }

        public override bool Equals(object obj) => Equals(obj as Market);

        public override int GetHashCode() => _name.GetHashCode();

        public override string ToString() => _name;

        public static bool operator ==(Market a, Market b)
        {
            if (ReferenceEquals(a, b))
                return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
                return false;
            return a.Equals(b);
        }

        public static bool operator !=(Market a, Market b) => !(a == b);
    }
}
