/*
 * Turns a network-state note into the brush for its text. The fast, normal and congested notes
 * give green, orange and red theme brushes, and any other non-empty text, including the timeout
 * and unknown notes, gives the C2 brush. Null or empty input returns an empty string instead of a
 * brush.
 */
using Privotec.UI;
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Flight.Product.Controls
{
    /// <summary> 网络状况 => 颜色 </summary>
    [ValueConversion(typeof(string), typeof(SolidColorBrush))]
    public class DataColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || value.ToString() == "")
            {
                return "";
            }
            if (value.ToString() == "高速")
            {
                return Theme.Brushes[BrushKeys.Green6];
            }
            else if (value.ToString() == "一般")
            {
                return Theme.Brushes[BrushKeys.Orange6];
            }
            else if (value.ToString() == "拥堵")
            {
                return Theme.Brushes[BrushKeys.Red6];
            }

            return Theme.Brushes[BrushKeys.C2];
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only the source-to-target direction is supported.
            throw new NotSupportedException();
        }
    }
}
