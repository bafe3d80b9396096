using System.Windows.Controls;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// A flat button of a window's title bar.
    /// </summary>
    public class WindowButton : Button
    {
        public WindowButton()
        {
            BorderThickness = new System.Windows.Thickness(0);
            SetResourceReference(BackgroundProperty, BrushKeys.Transparent);
            SetResourceReference(ForegroundProperty, BrushKeys.C2);
        }
    }
}
