using System.Windows.Controls;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// A list view of the settings pages, coloured from the theme, without a border.
    /// </summary>
    public class CuteListview : ListView
    {
        public CuteListview()
        {
            BorderThickness = new System.Windows.Thickness(0);
            SetResourceReference(BackgroundProperty, BrushKeys.F1);
            SetResourceReference(ForegroundProperty, BrushKeys.C1);
        }
    }
}
