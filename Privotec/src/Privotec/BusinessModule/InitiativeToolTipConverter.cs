/*
 * Picks the tooltip content for a leg from two bound values, an OrderType then an
 * InitiativeFollowType. The pairs that get text are LINE with FOLLOWING,
 * PARTICIPATE_IN_THE_QUEUE_PLUS with FOLLOWING, and CPT with any follow mode. Each match builds a
 * new wrapped TextBlock, and a miss ends as an empty TextBlock. InitiativeToolTipVisConverter
 * decides whether the tooltip is shown, and it must match the same pairs.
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
    /// Builds the tooltip text for the chosen active-leg order type and follow mode. An empty
    /// TextBlock is returned when no combination matches.
    /// </summary>
    public class InitiativeToolTipConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Stays null until a pair matches. The return at the end turns null into an empty
            // TextBlock, so the tooltip never gets null content.
            TextBlock result = null;
            
            // Binding order is fixed: values[0] is the OrderType and values[1] is the
            // InitiativeFollowType.
            if (values.Length==2)
            {
                var ordertype = values[0];
                var initiative = values[1];
                // A value of another type fails both pattern tests and gives the empty TextBlock,
                // for example DependencyProperty.UnsetValue before a binding resolves, or a
                // swapped binding order.
                if (ordertype is OrderType orderType&& initiative is InitiativeFollowType initiativeFollowType)
                {

                    // The order-type checks are separate ifs, not else-ifs. Each tests a different
                    // order type, so at most one can match and their order does not matter.
                    if (orderType== OrderType.LINE&& initiativeFollowType== InitiativeFollowType.FOLLOWING)
                    {
                        // A new TextBlock is made on each call because a WPF element can have only
                        // one parent. MaxWidth 400 with Wrap breaks long text into lines instead
                        // of making a very wide tooltip.
                        result = new TextBlock
                        {
                            Text = "部分成交时，剩余部分撤单后，按照排队价重新挂单。",
                            MaxWidth=400,
                            TextWrapping=TextWrapping.Wrap
                        };
                    }

                    if (orderType == OrderType.PARTICIPATE_IN_THE_QUEUE_PLUS && initiativeFollowType == InitiativeFollowType.FOLLOWING)
                    {
                        result = new TextBlock
                        {
                            Text = "部分成交时，剩余部分撤单后，按照排队价重新挂单，这种情况可能会造成多次撤单。",
                            MaxWidth = 400,
                            TextWrapping = TextWrapping.Wrap
                        };
                    }

                    // AGGRESSIVE always gets a text. Any follow mode other than FOLLOWING or
                    // PURSUE gets the full-quantity text.
                    if (orderType == OrderType.CPT)
                    {
                        // Under CPT, the follow mode picks one of three texts. For example, CPT
                        // with PURSUE gets the text about chasing the order at once, with a
                        // user-set chase count.
                        if (initiativeFollowType == InitiativeFollowType.FOLLOWING)
                        {
                            result = new TextBlock
                            {
                                Text = "根据套利组合盘口数量进行报单。部分成交时剩余部分不追单，等待下一次价差满足时再继续挂单。",
                                MaxWidth = 400,
                                TextWrapping = TextWrapping.Wrap
                            };
                        }
                        else if (initiativeFollowType == InitiativeFollowType.PURSUE)
                        {
                            result = new TextBlock
                            {
                                Text = "根据套利组合盘口数量进行报单。部分成交时立即追单，追单次数可由用户进行设置。",
                                MaxWidth = 400,
                                TextWrapping = TextWrapping.Wrap
                            };
                        }
                        else
                        {
                            result = new TextBlock
                            {
                                Text = "不考虑盘口组合数量直接将用户所填数量全部一次性报单。",
                                MaxWidth = 400,
                                TextWrapping = TextWrapping.Wrap
                            };
                        }
                    }
                }
            }
           
            return result ?? new TextBlock();

        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }


  
}
