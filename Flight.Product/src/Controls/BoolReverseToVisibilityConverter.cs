/*
 * Passes Collapsed then Visible to the boolean converter base, the reverse order of
 * BoolToVisibilityConverter.
 */
using Privotec.UI.Converters;
using System.Windows;

namespace Flight.Product.Controls
{
    public sealed class BoolReverseToVisibilityConverter : BooleanConverter<Visibility>
    {
        public BoolReverseToVisibilityConverter()
            : base(Visibility.Collapsed, Visibility.Visible) { }
    }
}
