using System.Windows;
using System.Windows.Controls;

namespace Privotec.CompositeControl
{
    /// <summary>
    /// A one-line text cut with an ellipsis when too long for its width; the whole text shows as
    /// its tooltip.
    /// </summary>
    public class ShowTipTextBlock : TextBlock
    {
        static ShowTipTextBlock()
        {
            TextProperty.OverrideMetadata(typeof(ShowTipTextBlock),
                new FrameworkPropertyMetadata(string.Empty, (d, e) => ((ShowTipTextBlock)d).ToolTip = e.NewValue));
        }

        public ShowTipTextBlock()
        {
            TextTrimming = TextTrimming.CharacterEllipsis;
            TextWrapping = TextWrapping.NoWrap;
        }
    }
}
