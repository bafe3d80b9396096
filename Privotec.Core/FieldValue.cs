namespace Privotec.Core
{
    /// <summary>
    /// One value of a field in a quote record: a number, a text or nothing. The shared
    /// <see cref="bad_value"/> holds nothing; it reads as NaN, 0 or "" through the ValueAs
    /// conversions of <see cref="FieldValueExtension"/>.
    /// </summary>
    public sealed class FieldValue : IEquatable<FieldValue>
    {
        /// <summary>The value that stands for "no value".</summary>
        public static readonly FieldValue bad_value = new FieldValue(null);

        public FieldValue(object value)
        {
            Value = value is FieldValue fv ? fv.Value : value;
        }

        /// <summary>The raw value: a double, integer, string or null.</summary>
        public object Value { get; }

        /// <summary>
        /// A value is bad when it holds nothing, or a double that is NaN or infinite.
        /// </summary>
        public bool IsBad => Value == null || (Value is double d && (double.IsNaN(d) || double.IsInfinity(d)))
            || (Value is float f && (float.IsNaN(f) || float.IsInfinity(f)));

        public override string ToString() => FieldValueExtension.ToText(Value);

        public bool Equals(FieldValue other) => !ReferenceEquals(other, null) && Equals(Value, other.Value);

        public override bool Equals(object obj) => Equals(obj as FieldValue);

        public override int GetHashCode() => Value?.GetHashCode() ?? 0;
    }
}
