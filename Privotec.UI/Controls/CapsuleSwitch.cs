using System.Windows.Controls.Primitives;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// An on/off switch: the accent colour when checked.
    /// </summary>
    public class CapsuleSwitch : ToggleButton
    {
        public CapsuleSwitch()
        {
            Checked += (s, e) => SetResourceReference(BackgroundProperty, BrushKeys.Blue6);
            Unchecked += (s, e) => SetResourceReference(BackgroundProperty, BrushKeys.F4);
            SetResourceReference(BackgroundProperty, BrushKeys.F4);
        }
    }
}
