using Privotec.UI;
using System.Windows;
using System.Windows.Controls;

namespace Flight.Product
{
    /// <summary>
    /// A button of the action bar under a query grid (cancel, follow, close): the look the side
    /// toolbar's order buttons set by hand, a thin border on the theme's colours.
    /// </summary>
    public class OperateButton : Button
    {
        public OperateButton()
        {
            Height = 24;
            Padding = new Thickness(10, 0, 10, 0);
            BorderThickness = new Thickness(1);
            SetResourceReference(BorderBrushProperty, BrushKeys.F3);
            SetResourceReference(ForegroundProperty, BrushKeys.C1);
        }
    }
}
