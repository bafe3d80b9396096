using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// The platform's popup: its key presses go to the application's hot-key handlers through the
    /// static events, as a HotKeyWindow's do.
    /// </summary>
    public class PrivotecPopUp : Popup
    {
        public static event KeyEventHandler PrivotecPopUpPreviewKeyDownEvent;

        public static event KeyEventHandler PrivotecPopUpKeyDownEvent;

        public PrivotecPopUp()
        {
            PreviewKeyDown += (s, e) => PrivotecPopUpPreviewKeyDownEvent?.Invoke(s, e);
            KeyDown += (s, e) => PrivotecPopUpKeyDownEvent?.Invoke(s, e);
        }
    }
}
