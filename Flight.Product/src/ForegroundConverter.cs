/*
 * Picks a theme brush for a value so that gains, losses and trade sides get their own colour.
 * Null, zero, NaN and unrecognised input all get C2, positive numbers get DataRise and negative
 * numbers get DataFall. Text that does not parse as a number is then tried as an OrderSide name
 * and after that as a PosSide name. The conversion runs one way only.
 */
using Flight.Base;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Privotec.UI;


namespace Flight.Product
{
    public class ForegroundConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return Theme.Brushes[BrushKeys.C2];
            }
            string strValue = value.ToString();
            var count = 0;
            // Trailing '%' is stripped only when the first '%' sits after index 0, so "-1.5%"
            // becomes "-1.5" and maps to DataFall, while "%" alone keeps its sign and falls
            // through to C2.
            if (!string.IsNullOrEmpty(strValue) && strValue.IndexOf('%') > count)
            {
                strValue = strValue.TrimEnd('%');
            }
            // Parsing uses the current culture, not the culture argument, and the text "NaN"
            // parses and lands in the C2 branch.
            if (double.TryParse(strValue, out double myResult))
            {
                if (myResult == 0 || double.IsNaN(myResult))
                {
                    return Theme.Brushes[BrushKeys.C2];
                }
                else if (myResult > 0)
                {
                    return Theme.Brushes[BrushKeys.DataRise];
                }
                else
                {
                    return Theme.Brushes[BrushKeys.DataFall];
                }
            }
            // Every OrderSide value other than Buy is coloured as a fall, and the same holds for
            // PosSide values other than 多 below.
            if (Enum.TryParse(strValue, out OrderSide orderSide))
            {
                if (orderSide == OrderSide.Buy) return Theme.Brushes[BrushKeys.DataRise];
                else return Theme.Brushes[BrushKeys.DataFall];
            }
            if (Enum.TryParse(strValue, out PosSide posSide))
            {
                if (posSide == PosSide.多) return Theme.Brushes[BrushKeys.DataRise];
                else return Theme.Brushes[BrushKeys.DataFall];
            }
            return Theme.Brushes[BrushKeys.C2];

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
