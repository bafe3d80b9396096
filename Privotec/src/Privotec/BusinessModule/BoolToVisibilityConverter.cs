/*
 * Converts a bool binding value into Visible or Hidden for one-way WPF bindings, since ConvertBack
 * only throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// 将bool值转换为Visibility
    /// </summary>
    public class BoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed true gives Visible; false, null or any non-bool value gives Hidden,
            // which keeps the element's layout space, unlike Collapsed.
            return (value is bool && ((bool)value)) ? Visibility.Visible : Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
