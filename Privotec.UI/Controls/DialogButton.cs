/*
 * Gives dialog buttons a common size and theme colours; CancelButton builds on it.
 */
using System.Windows;
using System.Windows.Controls;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// The plain button of dialogs, coloured from the theme.
    /// </summary>
    public class DialogButton : Button
    {
        public DialogButton()
        {
            // At least 64 wide; padding is 12 at the sides and 2 above and below.
            MinWidth = 64;
            Padding = new Thickness(12, 2, 12, 2);
            SetResourceReference(BackgroundProperty, BrushKeys.F3);
            SetResourceReference(ForegroundProperty, BrushKeys.C1);
            SetResourceReference(BorderBrushProperty, BrushKeys.L2);
            SetResourceReference(FontSizeProperty, FontKeys.Normal);
        }
    }
}
