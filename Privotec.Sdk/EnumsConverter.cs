using System.Globalization;
using System.Windows.Data;

namespace Privotec.Sdk
{
    /// <summary>
    /// Binds a value to one of two results by the parameter "value:whenEqual|otherwise" (the value's
    /// text compared without case), e.g. "true:解锁组件|锁定组件" or "1:Visible|Collapsed"; the result is
    /// parsed into the target type when that is an enum. Flight.Product's grids and Product.Base's layout page use it.
    /// </summary>
    public class EnumsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string text = parameter as string ?? string.Empty;
            int colon = text.IndexOf(':');
            string match = colon < 0 ? string.Empty : text.Substring(0, colon);
            string[] results = (colon < 0 ? text : text.Substring(colon + 1)).Split('|');
            string result = string.Equals(value?.ToString(), match, StringComparison.OrdinalIgnoreCase) ? results[0] : results.Length > 1 ? results[1] : string.Empty;
            var type = Nullable.GetUnderlyingType(targetType) ?? targetType;
            return type != null && type.IsEnum ? Enum.Parse(type, result, true) : result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Binding.DoNothing;
    }
}
