/*
 * Wraps a security code's trimmed text, compared, ordered and hashed ordinally, and converts
 * implicitly to and from string; the constructor turns null or blank input into the empty, bad
 * code.
 */
namespace Privotec.Core
{
    /// <summary>
    /// A security code within a market ("600000", "rb2410"). Codes compare by their exact text;
    /// a code converts to and from its string.
    /// </summary>
    public sealed class Code : IEquatable<Code>, IComparable<Code>
    {
        private readonly string _value;

        /// <summary>The empty code.</summary>
        public static readonly Code BadCode = new Code(string.Empty);

        public Code(string code)
        {
            // Trimming here makes " rb2410" and "rb2410" the same code.
            _value = code?.Trim() ?? string.Empty;
        }

        public bool IsBad => _value.Length == 0;

        public static bool IsNullOrBad(Code code) => code == null || code.IsBad;

        public string ToUpper() => _value.ToUpper();

        public bool Equals(Code other) => !ReferenceEquals(other, null) && string.Equals(_value, other._value, StringComparison.Ordinal);

        /// <summary>
        /// A string is compared as given, untrimmed, so code "rb2410" does not equal the string "
        /// rb2410".
        /// </summary>
        public override bool Equals(object obj) => obj is string s ? string.Equals(_value, s, StringComparison.Ordinal) : Equals(obj as Code);

        public override int GetHashCode() => _value.GetHashCode();

        /// <summary>
        /// A null other compares as a null string, which sorts before every code.
        /// </summary>
        public int CompareTo(Code other) => string.CompareOrdinal(_value, other?._value);

        public override string ToString() => _value;

        public static implicit operator string(Code code) => code?._value;

        /// <summary>
        /// A null string gives a null reference, not BadCode.
        /// </summary>
        public static implicit operator Code(string code) => code == null ? null : new Code(code);

        public static bool operator ==(Code a, Code b)
        {
            if (ReferenceEquals(a, b))
                return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
                return false;
            return a.Equals(b);
        }

        public static bool operator !=(Code a, Code b) => !(a == b);
    }
}
