/*
 * Turns a bound leg value into its display text for a one-way binding. Values it does not
 * recognise are not replaced.
 */
using Flight.Base;
using Privotec.Core;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// Shows a DiyLeg by its DisplayStr. Any other value passes through unchanged.
    /// </summary>
    public class LegSecurityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            if (value is DiyLeg diyLeg)
            {
                return diyLeg.DisplayStr;
            }
            // Null and non-DiyLeg values come back as given, so a value that is already a string
            // still displays.
            return value;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
