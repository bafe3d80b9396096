/*
 * Maps a bound value to the watermark's visibility: null, or a value whose ToString() is empty,
 * gives Visible, and any other value gives Collapsed. Binding works one way only, since
 * ConvertBack throws.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Privotec.DrawLineTool.UIControl
{
    public class WaterVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || string.IsNullOrEmpty(value.ToString()))
            {
                return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
