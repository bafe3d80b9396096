/*
 * Recolours a radio button from theme resources when its checked state or IsBuy changes;
 * UpdateColors alone picks the keys.
 */
using System.Windows;
using System.Windows.Controls;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// The buy or sell choice of an order: checked, it takes the rise colour when IsBuy, else the
    /// fall colour.
    /// </summary>
    public class BuySellRadioButton : RadioButton
    {
        public static readonly DependencyProperty IsBuyProperty = DependencyProperty.Register(
            nameof(IsBuy), typeof(bool), typeof(BuySellRadioButton), new PropertyMetadata(true, (d, e) => ((BuySellRadioButton)d).UpdateColors()));

        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(
            nameof(CornerRadius), typeof(CornerRadius), typeof(BuySellRadioButton), new PropertyMetadata(new CornerRadius(0)));

        public BuySellRadioButton()
        {
            Checked += (s, e) => UpdateColors();
            Unchecked += (s, e) => UpdateColors();
            // Sets the unchecked colours before any event has fired.
            UpdateColors();
        }

        public bool IsBuy
        {
            get => (bool)GetValue(IsBuyProperty);
            set => SetValue(IsBuyProperty, value);
        }

        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        private void UpdateColors()
        {
            // Only a checked button shows its side: IsBuy false and checked gives DataFall behind
            // C1 text; unchecked gives F3 and C2 whatever IsBuy is.
            var side = IsBuy ? BrushKeys.DataRise : BrushKeys.DataFall;
            // IsChecked == true treats an indeterminate null like unchecked.
            SetResourceReference(BackgroundProperty, IsChecked == true ? side : BrushKeys.F3);
            SetResourceReference(ForegroundProperty, IsChecked == true ? BrushKeys.C1 : BrushKeys.C2);
        }
    }
}
