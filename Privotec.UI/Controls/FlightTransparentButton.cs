using System.Windows.Controls;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// A borderless button with a transparent background, for text or icons on a panel.
    /// </summary>
    public class FlightTransparentButton : Button
    {
        public FlightTransparentButton()
        {
            BorderThickness = new System.Windows.Thickness(0);
            SetResourceReference(BackgroundProperty, BrushKeys.Transparent);
            SetResourceReference(ForegroundProperty, BrushKeys.C1);
        }
    }
}
