using System;
using System.Globalization;
using System.Windows.Data;

namespace Flight.Product
{
    /// <summary>
    /// Maps a bound value to one of two values of the target type by the parameter
    /// "match:ifEqual|otherwise" (e.g. "1:Visible|Collapsed" shows a position tag whose cell holds 1,
    /// "False:Collapsed|Visible" hides a panel whose menu item is unchecked). The bound value is
    /// compared by its text; the chosen text is parsed into the target type when that is an enum.
    /// </summary>
    public class EnumsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var rule = parameter?.ToString() ?? "";
            var colon = rule.IndexOf(':');
            var bar = rule.IndexOf('|', colon + 1);
            if (colon < 0 || bar < 0)
            {
                return Binding.DoNothing;
            }
            var match = rule.Substring(0, colon);
            var chosen = string.Equals(value?.ToString(), match, StringComparison.OrdinalIgnoreCase)
                ? rule.Substring(colon + 1, bar - colon - 1)
                : rule.Substring(bar + 1);
            var type = Nullable.GetUnderlyingType(targetType) ?? targetType;
            return type != null && type.IsEnum ? Enum.Parse(type, chosen, true) : chosen;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
