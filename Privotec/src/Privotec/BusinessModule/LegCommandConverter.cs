/*
 * Turns a bound key-press flag, an order type and a security into the set of leg commands a user
 * may choose from. Every call builds a fresh map from each of three commands to its enum
 * description. Commands the inputs rule out are then removed, and the map is returned.
 */
using Flight.Base;
using Privotec.Core;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Privotec.BusinessModule
{
    public class LegCommandConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var commandType = new Dictionary<OrderCommand, string>
                {
                    { OrderCommand.OPEN_INNER, OrderCommand.OPEN_INNER.GetEnumDescription()  },
                   { OrderCommand.CLOSE_THEN_OPEN, OrderCommand.CLOSE_THEN_OPEN.GetEnumDescription() },
                    { OrderCommand.OPEN_THEN_CLOSE, OrderCommand.OPEN_THEN_CLOSE.GetEnumDescription() }
                };

            // Fewer than three values, or any value of the wrong type, skips all filtering, so all
            // three commands come back.
            if (values.Length >= 3)
            {
                if (values[0] is bool keypress && values[1] is OrderType orderType&& values[2] is Security security)
                {
                  // With no key press, only OPEN_INNER remains. With a key press, a non-CPT order
                  // type also leaves only OPEN_INNER.
                  if (!keypress)
                      {
                          commandType.Remove(OrderCommand.CLOSE_THEN_OPEN);
                          commandType.Remove(OrderCommand.OPEN_THEN_CLOSE);
                      }
                  else 
                  {
                      if (orderType!= OrderType.CPT)
                            {
                                commandType.Remove(OrderCommand.CLOSE_THEN_OPEN);
                                commandType.Remove(OrderCommand.OPEN_THEN_CLOSE);
                            }
                            // Example: a key press with CPT on ZZOption removes only
                            // OPEN_THEN_CLOSE, leaving OPEN_INNER and CLOSE_THEN_OPEN.
                            if (security.Market == Markets.ZhengZhouFutures
                                || security.Market == Markets.ZZOption
                                || security.Market == Markets.ZZSOption)
                            {
                                commandType.Remove(OrderCommand.OPEN_THEN_CLOSE);
                            }
                  }
                }
            }

            return commandType;

        }
        /// <summary>
        /// The conversion is one-way, so a binding that writes back through this converter throws.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

 
}
