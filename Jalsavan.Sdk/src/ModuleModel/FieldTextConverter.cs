using System.Collections.Generic;
using Jalsavan.Sdk;
using Privotec.Core;
using Privotec.Interface;

namespace Privotec.Sdk.ModuleModel
{
    /// <summary>
    /// The text of one quote field of a security in a display format. Prices take the security's
    /// decimals (CodeDecimalHelper; two for a missing security); percentage fields hold the
    /// percentage itself (1.5 is "1.5%"); number drops trailing zeros, plus_int is a signed whole
    /// number; a text field is its text. A missing or bad value is "--".
    /// It is in Jalsavan.Sdk because the decimals are.
    /// </summary>
    public static class FieldTextConverter
    {
        public const string NoValue = "--";

        public static string Convert(Security security, Field field, Dictionary<Field, object> data, FieldValueFormat format = FieldValueFormat.Default)
        {
            if (data == null || !data.TryGetValue(field, out var value) || value == null || value.IsBad())
            {
                return NoValue;
            }
            if (field.DataType == FieldDataType.STRING || field.DataType == FieldDataType.DateTime)
            {
                return value.ValueAsString();
            }
            var number = value.ValueAsDouble();
            if (double.IsNaN(number) || double.IsInfinity(number))
            {
                return NoValue;
            }
            switch (format)
            {
                case FieldValueFormat.PercentMaxDecimal2:
                    return number.ToString("0.##") + "%";
                case FieldValueFormat.ValueAdaptiveAlignWithTag:
                    return WithSign(number, "F2") + "%";
                case FieldValueFormat.number:
                    return number.ToString("0.##");
                case FieldValueFormat.plus_int:
                    return WithSign(number, "F0");
                case FieldValueFormat.ValueAdaptiveAlign:
                    return WithSign(number, "F" + Decimals(security));
                default:
                    return number.ToString("F" + Decimals(security));
            }
        }

        private static uint Decimals(Security security) => Security.IsNullOrBad(security) ? 2 : CodeDecimalHelper.GetCodeDecimal(security);

        private static string WithSign(double number, string format) => (number > 0 ? "+" : string.Empty) + number.ToString(format);
    }
}
