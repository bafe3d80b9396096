namespace Privotec.Core
{
    /// <summary>
    /// A security: a code in a market. Two securities are equal when market and code are equal.
    /// Its text form is the market string followed by the code ("USHA600000").
    /// </summary>
    public sealed class Security : IEquatable<Security>, IComparable<Security>
    {
        /// <summary>The security that stands for "no security" (bad market, empty code).</summary>
        public static readonly Security BadSecurity = new Security(Market.BadMarket, Code.BadCode);

        private readonly Market _market;
        private readonly Code _code;

        public Security(Market market, Code code)
        {
            _market = market ?? Market.BadMarket;
            _code = code ?? Code.BadCode;
        }

        public Security(Market market, string code) : this(market, new Code(code)) { }

        public Security(string market, string code) : this(Market.Parse(market), new Code(code)) { }

        public Security(string market, Code code) : this(Market.Parse(market), code) { }

        public Market Market => _market;

        public Code Code => _code;

        /// <summary>
        /// Marks a security that this client cannot show (for example one kept in a saved list for
        /// a market no longer served); lists drop such entries. Not part of equality.
        /// </summary>
        public bool isUnsurpport { get; set; }

        /// <summary>A security is bad when its market is bad or its code is empty.</summary>
        public bool IsBad => Market.IsNullOrBad(_market) || Code.IsNullOrBad(_code);

        public static bool IsNullOrBad(Security security) => security == null || security.IsBad;

        public static bool IsGood(Security security) => !IsNullOrBad(security);

        /// <summary>
        /// Parses the text form: "MARKET:CODE", or a 4-letter market string followed by the code.
        /// Text that gives no market or no code yields <see cref="BadSecurity"/>.
        /// </summary>
        public static Security FromString(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return BadSecurity;
            text = text.Trim();
            int colon = text.IndexOf(':');
            Security security = colon >= 0
                ? new Security(text.Substring(0, colon), text.Substring(colon + 1))
                : text.Length > 4 ? new Security(text.Substring(0, 4), text.Substring(4)) : BadSecurity;
            return security.IsBad ? BadSecurity : security;
        }

        public bool Equals(Security other)
        {
            return !ReferenceEquals(other, null) && _market.Equals(other._market) && _code.Equals(other._code);
        }

        public override bool Equals(object obj) => Equals(obj as Security);

        public override int GetHashCode() => unchecked(_market.GetHashCode() * 397 ^ _code.GetHashCode());

        public int CompareTo(Security other)
        {
            if (ReferenceEquals(other, null))
                return 1;
            int c = string.CompareOrdinal(_market.ToString(), other._market.ToString());
            return c != 0 ? c : _code.CompareTo(other._code);
        }

        public override string ToString() => _market.ToString() + _code.ToString();

        public static bool operator ==(Security a, Security b)
        {
            if (ReferenceEquals(a, b))
                return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
                return false;
            return a.Equals(b);
        }

        public static bool operator !=(Security a, Security b) => !(a == b);
    }
}
