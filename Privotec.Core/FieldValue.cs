namespace Privotec.Core
{
    /// <summary>
    /// One value of a field in a quote record: a number, a text or nothing. The shared
    /// <see cref="bad_value"/> holds nothing; it reads as NaN, 0 or "" through the ValueAs
    /// conversions.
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

        /// <summary>The value as a double; NaN when it is bad or not a number.</summary>
        public double ValueAsDouble() => FieldValueExtension.ToDouble(Value);

        /// <summary>The value truncated to an Int32; 0 when it is bad or not a number.</summary>
        public int ValueAsInt32() => FieldValueExtension.ToInt32(Value, false);

        /// <summary>The value rounded to the nearest Int32; 0 when it is bad or not a number.</summary>
        public int ValueAsInt32New() => FieldValueExtension.ToInt32(Value, true);

        /// <summary>The value truncated to an Int64; 0 when it is bad or not a number.</summary>
        public long ValueAsInt64() => FieldValueExtension.ToInt64(Value);

        /// <summary>The value as text (invariant culture); "" when it holds nothing.</summary>
        public string ValueAsString() => FieldValueExtension.ToText(Value);

        public override string ToString() => ValueAsString();

        public bool Equals(FieldValue other) => !ReferenceEquals(other, null) && Equals(Value, other.Value);

        public override bool Equals(object obj) => Equals(obj as FieldValue);

        public override int GetHashCode() => Value?.GetHashCode() ?? 0;

        public static implicit operator FieldValue(double value) => new FieldValue(value);

        public static implicit operator FieldValue(long value) => new FieldValue(value);

        public static implicit operator FieldValue(int value) => new FieldValue(value);

        public static implicit operator FieldValue(string value) => new FieldValue(value);
    }
}
