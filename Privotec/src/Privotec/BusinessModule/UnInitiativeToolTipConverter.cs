/*
 * Maps an UnInitiativeFollowType value to a wrapping tooltip TextBlock, capped at 400 pixels wide,
 * that explains how that follow mode behaves.
 */
using Flight.Base;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Privotec.BusinessModule
{
    public class UnInitiativeToolTipConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            TextBlock result = null;
            // UseCounterPrice and HangSheetAgainstPrice each get their own text. Every other enum
            // value falls through to the third text.
            if (value is UnInitiativeFollowType unInitiative)
            {
                if (unInitiative== UnInitiativeFollowType.UseCounterPrice)
                {
                    // A new TextBlock is built on every call, since a WPF element can have only
                    // one logical parent and cannot be shared between tooltips.
                    result = new TextBlock
                    {
                        Text = "非主动腿合约使用对手价报单未成交时，立即根据之前的委托价格超价挂单，未成交立即撤单反复超价挂单，直到成交为止。追单次数可由用户进行设置。",
                        MaxWidth = 400,
                        TextWrapping = TextWrapping.Wrap
                    };
                }
                else if(unInitiative == UnInitiativeFollowType.HangSheetAgainstPrice)
                {
                    result = new TextBlock
                    {
                        Text = "非主动腿合约未成交时，报单保持不变，若对手盘朝不利的方向偏移指定个TICK(用户设定)，则立即撤单，按照\"立即追单\"方式进行委托。追单次数可由用户进行设置。支持叠加时间条件撤单保护。",
                        MaxWidth = 400,
                        TextWrapping = TextWrapping.Wrap
                    };
                }
                else
                {
                    result = new TextBlock
                    {
                        Text = "非主动腿合约未成交，则不予处理。支持完全的风险控制附加策略",
                        MaxWidth = 400,
                        TextWrapping = TextWrapping.Wrap
                    };
                }
            }

            // A value that is not an UnInitiativeFollowType leaves result null, so an empty
            // TextBlock is returned instead of null.
            return result ?? new TextBlock();

        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
