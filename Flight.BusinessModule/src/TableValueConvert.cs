/*
 * Binding converter that reads a RowValue in one of two ways chosen by long_id: 0 yields its text,
 * 1 yields the theme brush named by its ForegroundKey. Any other long_id passes the input through
 * unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Flight.BusinessModule
{
    public class TableValueConvert : IValueConverter
    {
        public int long_id;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            RowValue rowValue = value as RowValue;
            // long_id is a public field that must be set before binding; its default 0 selects the
            // text.
            if (long_id == 0)
            {
                if (rowValue == null)
                {
                    return "";
                }
                return rowValue.Value;
            }
            if (long_id == 1)
            {
                if (rowValue == null)
                {
                    return Brushes.Transparent;
                }
                // The ForegroundKey is used as a key into the theme's brush table.
                return Privotec.UI.Theme.Brushes[rowValue.ForegroundKey];
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
