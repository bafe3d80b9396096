/*
 * A double-only spin box built from a fixed low and high bound, with an overridable text-changed
 * flag that starts false and with the base lost-keyboard-focus handler detached at construction.
 */
using System.Windows;
using System.Windows.Controls;
using Privotec.CompositeControl;

namespace Flight.Product.Controls
{
    public class FlightDoubleOnlyTextBoxNoChangedEventSpin : FlightDoubleOnlyTextBoxSpin
    {
        protected override bool IsNeedTextChangedEvent { get; set; }
        public FlightDoubleOnlyTextBoxNoChangedEventSpin(double lowValue, double highValue) : base(null, lowValue, highValue, null)
        {
            LostKeyboardFocus -= this.FlightTextBoxWithUpDown_LostKeyboardFocus;
        }
    }
}
