/*
 * Passes Visible then Collapsed to the boolean converter base, the reverse of
 * BoolReverseToVisibilityConverter.
 */
using Privotec.UI.Converters;
using System.Windows;

namespace Flight.Product.Controls
{
    public sealed class BoolToVisibilityConverter : BooleanConverter<Visibility>
    {
        public BoolToVisibilityConverter()
            : base(Visibility.Visible, Visibility.Collapsed) { }
    }
}
