using System.Windows;
using System.Windows.Controls;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// A tag of a bar (period, view): one checked tag per group, the checked one in the accent colour.
    /// </summary>
    public class PrivotecTag : RadioButton
    {
        public PrivotecTag()
        {
            BorderThickness = new Thickness(0);
            SetResourceReference(BackgroundProperty, BrushKeys.Transparent);
            Checked += (s, e) => SetResourceReference(ForegroundProperty, BrushKeys.Blue6);
            Unchecked += (s, e) => SetResourceReference(ForegroundProperty, BrushKeys.C2);
            SetResourceReference(ForegroundProperty, BrushKeys.C2);
        }

        public TagType TagType { get; set; } = TagType.Text;
    }
}
