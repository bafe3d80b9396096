/*
 * Maps a bound leg argument to a bool for the leg's enabled state. It asks
 * Jalsavan.Sdk.SecurityHelper about the security of a DiyArbitrageSendOrderArgVM.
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
    /// Disables a leg whose security IsNeedFilterSecurity reports true. Any other value leaves the
    /// leg enabled.
    /// </summary>
    public class LegEnabledConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            if (value is Jalsavan.Sdk.DiyArbitrage.DiyArbitrageSendOrderArgVM arg)
            {
                if (Jalsavan.Sdk.SecurityHelper.IsNeedFilterSecurity(arg.Security))
                {
                    return false;
                }
                return true;
            }
            // Null and values of any other type fail the type test and land here.
            return true;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
