using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace Privotec.CompositeControl
{
    /// <summary>
    /// A short tip shown in a popup next to a control, hidden again after TimerInterval
    /// milliseconds. The popup child (built around the tip's TextBlock) is given by the owner; a
    /// null popup gets a plain one.
    /// </summary>
    public class TipBox
    {
        private readonly Popup popup;
        private readonly TextBlock text;
        private readonly DispatcherTimer timer = new DispatcherTimer();

        public TipBox(Popup popup, UIElement child, TextBlock text)
        {
            this.popup = popup ?? new Popup { AllowsTransparency = true, StaysOpen = true };
            if (child != null) this.popup.Child = child;
            this.text = text;
            timer.Tick += (s, e) => Hide();
        }

        /// <summary>
        /// How long a tip stays, in milliseconds.
        /// </summary>
        public int TimerInterval { get; set; } = 2000;

        public void ShowTip(object target, PlacementMode placement, string message)
        {
            text.Text = message;
            popup.PlacementTarget = target as UIElement;
            popup.Placement = placement;
            popup.IsOpen = true;
            timer.Stop();
            timer.Interval = TimeSpan.FromMilliseconds(TimerInterval);
            timer.Start();
        }

        public void Hide()
        {
            timer.Stop();
            popup.IsOpen = false;
        }
    }
}
