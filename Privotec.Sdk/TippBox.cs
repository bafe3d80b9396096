/*
 * Shows a short-lived tip: a text block in a bordered popup placed on a target element and closed
 * by a dispatcher timer after the given seconds. The shorter overloads fill in no offsets, bottom
 * placement and 2 seconds, so Show("k", button) places the tip under the button for 2 seconds.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Privotec.UI;
using Privotec.UI.Controls;

namespace Privotec.Sdk
{
    /// <summary>
    /// A short tip shown over an element and closed after some seconds. The tip is the localized
    /// string of key (Themes/Strings.xaml), or text when no key is given.
    /// </summary>
    public static class TippBox
    {
        public static void Show(string key, UIElement target) => Show(key, string.Empty, target, PlacementMode.Bottom, 0, 0, 2);

        public static void Show(string key, UIElement target, PlacementMode placement) => Show(key, string.Empty, target, placement, 0, 0, 2);

        public static void Show(string key, UIElement target, PlacementMode placement, int seconds) => Show(key, string.Empty, target, placement, 0, 0, seconds);

        public static void Show(string key, string text, UIElement target, PlacementMode placement, int seconds) => Show(key, text, target, placement, 0, 0, seconds);

        public static void Show(string key, string text, UIElement target, PlacementMode placement, double verticalOffset, double horizontalOffset, int seconds)
        {
            var textBlock = new TextBlock { Margin = new Thickness(12, 6, 12, 6), Foreground = Theme.Brushes[BrushKeys.C1] };
            // SetUIText binds to the resource and returns true for any non-empty key, so the plain
            // text is shown only when key is null or empty.
            if (!textBlock.SetUIText(key))
            {
                textBlock.Text = text;
            }
            var popup = new TopMostPopup(false)
            {
                Child = new Border { Background = Theme.Brushes[BrushKeys.F1], Child = textBlock },
                PlacementTarget = target,
                Placement = placement,
                VerticalOffset = verticalOffset,
                HorizontalOffset = horizontalOffset,
                StaysOpen = true,
            };
            var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(seconds) };
            timer.Tick += (s, e) =>
            {
                // Stopping first makes the tick act once; the popup is then closed and not reused.
                timer.Stop();
                popup.IsOpen = false;
            };
            // Opened before the timer starts, so the countdown runs from the moment the tip
            // appears.
            popup.IsOpen = true;
            timer.Start();
        }
    }
}
