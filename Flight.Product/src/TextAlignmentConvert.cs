using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Flight.Product
{
    /// <summary>
    /// The alignment of the side column ("多空"/"买卖") while positions are shown split by side:
    /// long and buy rows align left, short and sell rows right, so the two sides read as two
    /// columns. Other values are centred.
    /// </summary>
    public class TextAlignmentConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value?.ToString() ?? "";
            if (text.Contains("多") || text.Contains("买"))
            {
                return TextAlignment.Left;
            }
            if (text.Contains("空") || text.Contains("卖"))
            {
                return TextAlignment.Right;
            }
            return TextAlignment.Center;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
