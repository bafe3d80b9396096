/*
 * Decides whether the leg tooltip is shown, from the same two bound values in the same order as
 * InitiativeToolTipConverter: an OrderType, then an InitiativeFollowType. Visible is returned only
 * for pairs that converter fills with text, so an empty tooltip is never displayed.
 */
using Flight.Base;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// Shows the tooltip only for the combinations that InitiativeToolTipConverter gives text for.
    /// The two converters must be changed together.
    /// </summary>
    public class InitiativeToolTipVisConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The Collapsed default covers a wrong value count, wrong value types and unmatched
            // pairs.
            Visibility result = Visibility.Collapsed;
            if (values.Length == 2)
            {
                var ordertype = values[0];
                var initiative = values[1];
                if (ordertype is OrderType orderType && initiative is InitiativeFollowType initiativeFollowType)
                {

                    if (orderType == OrderType.LINE && initiativeFollowType == InitiativeFollowType.FOLLOWING)
                    {
                        result = Visibility.Visible;
                    }

                    if (orderType == OrderType.PARTICIPATE_IN_THE_QUEUE_PLUS && initiativeFollowType == InitiativeFollowType.FOLLOWING)
                    {
                        result = Visibility.Visible;
                    }

                    // CPT is visible for every follow mode, because the text converter's else
                    // branch gives text to any mode other than FOLLOWING and PURSUE.
                    if (orderType == OrderType.CPT)
                    {
                        result = Visibility.Visible;
                    }
                }
            }

            return result;

        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }



}
