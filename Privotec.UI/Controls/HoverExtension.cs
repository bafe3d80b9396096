using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// Makes a text label look clickable: the hand cursor over it, and its text underlined while
    /// the mouse is over it.
    /// </summary>
    public static class HoverExtension
    {
        public static T Hover<T>(this T element) where T : FrameworkElement
        {
            element.Cursor = Cursors.Hand;
            element.MouseEnter += (s, e) => SetUnderline(element, true);
            element.MouseLeave += (s, e) => SetUnderline(element, false);
            return element;
        }

        private static void SetUnderline(FrameworkElement element, bool on)
        {
            var textBlock = element as TextBlock ?? (element as ContentControl)?.Content as TextBlock;
            if (textBlock != null)
            {
                textBlock.TextDecorations = on ? TextDecorations.Underline : null;
            }
            else if (element is Control control)
            {
                control.Opacity = on ? 0.8 : 1;
            }
        }
    }
}
