/*
 * Turns a bound value into a bool, used to enable a button: true only when the value's text parses
 * as an unsigned integer greater than zero.
 */
namespace Flight.Product
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using Privotec.UI;
    using Flight.Base;
    using Flight.BusinessModule;
    using Flight.Quote;
    using Flight.Product.Controls;
    using Privotec.UI.Controls;
    using Flight.Sdk.Business;
    internal class FillBtnEnableConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            if (value == null) return false;
            uint values;
            // Text such as "-1", "2.5" or "" fails to parse and gives false; "0" gives false and
            // "3" gives true.
            if (!uint.TryParse(value.ToString(), out values))
            {
                return false;
            }
            else
            {
                if (values > 0)
                    return true;
                else
                    return false;
            }
        }
        /// <summary>
        /// One-way only; binding back through this converter throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter,
        System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

    }
}
