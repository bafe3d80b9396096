using System;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// Keeps a popup placed against its target: WPF places a popup only when it opens, so when the
    /// target's window moves or resizes the open popup is placed again.
    /// </summary>
    public static class PopupHelper
    {
        public static void SetPopupPlacementTarget(this Popup popup, UIElement target)
        {
            popup.PlacementTarget = target;
            var window = target as Window ?? Window.GetWindow(target);
            if (window == null)
            {
                return;
            }
            EventHandler replace = (s, e) =>
            {
                if (popup.IsOpen)
                {
                    var offset = popup.HorizontalOffset;
                    popup.HorizontalOffset = offset + 1;
                    popup.HorizontalOffset = offset;
                }
            };
            window.LocationChanged += replace;
            window.SizeChanged += (s, e) => replace(s, e);
        }
    }
}
