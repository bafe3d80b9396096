using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Privotec.DrawLineTool.UI
{
    /// <summary>
    /// The small "new" bubble shown beside a tool that was just added.
    /// </summary>
    public class NewBubbleTipCtl : UserControl
    {
        public NewBubbleTipCtl()
        {
            var text = new TextBlock { Text = "NEW", FontSize = 9, Foreground = Brushes.White, Margin = new Thickness(3, 0, 3, 0) };
            var border = new Border { CornerRadius = new CornerRadius(6, 6, 6, 0), Child = text };
            border.SetResourceReference(Border.BackgroundProperty, BrushKeys.Red5);
            Content = border;
            IsHitTestVisible = false;
        }
    }
}
