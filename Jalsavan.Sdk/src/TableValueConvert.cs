/*
 * Converts a bound RowValue for WPF bindings, with the public long_id field choosing the output.
 * One instance therefore serves one role, text or brush, and ConvertBack returns its input
 * unchanged.
 */
namespace Jalsavan.Sdk
{
    using System;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;
    using Privotec.UI;

    public class TableValueConvert : IValueConverter
    {
        public int long_id = 0;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            RowValue v = value as RowValue;
            // For example, long_id 0 gives the cell text, 1 gives the brush, and 2 returns the
            // input as it is.
            if (this.long_id == 0)
            {
                if (v == null)
                {
                    // Null or non-RowValue input shows as empty text.
                    return "";
                }
                return v.Value;
            }
            else if (this.long_id == 1)
            {
                if (v == null)
                {
                    // Null or non-RowValue input gets a transparent brush, so Theme.Brushes is not
                    // looked up.
                    return Brushes.Transparent;
                }
                return Theme.Brushes[v.ForegroundKey];
            }
            else
            {
                return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
