using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// A row of the brush calculator (CalcBrushControl): a name, a colour swatch and the colour's
    /// value; CurrentColor is the swatch's colour.
    /// </summary>
    public class ToolItem : StackPanel
    {
        public ToolItem()
        {
            Orientation = Orientation.Horizontal;
            Margin = new Thickness(4);
            Children.Add(KeyValueBox);
            Children.Add(ColorBlock);
            Children.Add(BrushValueBox);
        }

        public TextBox KeyValueBox { get; } = new TextBox { Width = 80, Margin = new Thickness(2) };

        public Border ColorBlock { get; } = new Border { Width = 40, Height = 20, Margin = new Thickness(2) };

        public TextBox BrushValueBox { get; } = new TextBox { Width = 100, Margin = new Thickness(2) };

        public Color CurrentColor => (ColorBlock.Background as SolidColorBrush)?.Color ?? Colors.Transparent;
    }
}
