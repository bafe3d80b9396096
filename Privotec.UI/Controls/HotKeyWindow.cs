using System.Windows.Input;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// A PrivotecWindow whose key presses go to the application's hot-key handlers: every
    /// HotKeyWindow raises the static events with its key events.
    /// </summary>
    public class HotKeyWindow : PrivotecWindow
    {
        public static event KeyEventHandler PrivotecWindowPreviewKeyDownEvent;

        public static event KeyEventHandler PrivotecWindowKeyDownEvent;

        public HotKeyWindow() : this(false, false)
        {
        }

        public HotKeyWindow(bool isUseShadow, bool isFixSize) : base(isUseShadow, isFixSize)
        {
            PreviewKeyDown += (s, e) => PrivotecWindowPreviewKeyDownEvent?.Invoke(s, e);
            KeyDown += (s, e) => PrivotecWindowKeyDownEvent?.Invoke(s, e);
        }
    }
}
