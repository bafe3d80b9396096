using System.Globalization;

namespace Privotec.Core
{
    /// <summary>
    /// The ValueAs conversions for raw field values held as object (a FieldValue, a number, a
    /// text or null), with the rules of <see cref="FieldValue"/>: a missing or non-numeric value
    /// reads as NaN for doubles, 0 for integers and "" for text.
    /// </summary>
    public static class FieldValueExtension
    {
        public static double ValueAsDouble(this object value) => ToDouble(value);

        public static int ValueAsInt32(this object value) => ToInt32(value, false);

        public static int ValueAsInt32New(this object value) => ToInt32(value, true);

        public static long ValueAsInt64(this object value) => ToInt64(value);

        public static string ValueAsString(this object value) => ToText(value);

        /// <summary>A raw value is bad under the rule of <see cref="FieldValue.IsBad"/>.</summary>
        public static bool IsBad(this object value) => new FieldValue(value).IsBad;

        /// <summary>
        /// A pushed number that carries no new value (NaN or infinite, as a bad value reads): the
        /// receiver keeps the value it had.
        /// </summary>
        public static bool IsPushNoUpdate(this double value) => double.IsNaN(value) || double.IsInfinity(value);

        /// <summary>A pushed text that carries no new value (empty): the receiver keeps its text.</summary>
        public static bool IsPushNoUpdate(this string value) => string.IsNullOrEmpty(value);

        internal static double ToDouble(object value)
        {
            if (value is FieldValue fv)
                value = fv.Value;
            switch (value)
            {
                case null: return double.NaN;
                case double d: return d;
                case float f: return f;
                case string s:
                    return double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double r) ? r : double.NaN;
                case IConvertible c:
                    try { return c.ToDouble(CultureInfo.InvariantCulture); }
                    catch (Exception) { return double.NaN; }
            }
            return double.NaN;
        }

        internal static int ToInt32(object value, bool round)
        {
            double d = ToDouble(value);
            if (double.IsNaN(d) || double.IsInfinity(d))
                return 0;
            if (round)
                d = Math.Round(d, MidpointRounding.AwayFromZero);
            if (d >= int.MaxValue)
                return int.MaxValue;
            if (d <= int.MinValue)
                return int.MinValue;
            return (int)d;
        }

        internal static long ToInt64(object value)
        {
            if (value is FieldValue fv)
                value = fv.Value;
            if (value is long l)
                return l;
            if (value is ulong ul)
                return (long)ul;
            if (value is string s && long.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out long r))
                return r;
            double d = ToDouble(value);
            if (double.IsNaN(d) || double.IsInfinity(d))
                return 0;
            if (d >= long.MaxValue)
                return long.MaxValue;
            if (d <= long.MinValue)
                return long.MinValue;
            return (long)d;
        }

        internal static string ToText(object value)
        {
            if (value is FieldValue fv)
                value = fv.Value;
            switch (value)
            {
                case null: return string.Empty;
                case string s: return s;
                case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
            }
            return value.ToString();
        }
    }
}
