/*
 * Lays out minimize, maximize and close buttons left to right. Each click looks up the window that
 * holds the group at that moment and acts on it.
 */
using System.Windows;
using System.Windows.Controls;

namespace Privotec.CompositeControl
{
    /// <summary>
    /// The minimize, maximize and close buttons of the window that holds the group, acting on it.
    /// </summary>
    public class FlightSystemButtonGroup : StackPanel
    {
        public FlightSystemButtonGroup()
        {
            Orientation = Orientation.Horizontal;
            MinimizeButton = new FlightSystemButton { ButtonType = FlightSystemButtonType.Minimize };
            MaximizeButton = new FlightSystemButton { ButtonType = FlightSystemButtonType.Maximize };
            CloseButton = new FlightSystemButton { ButtonType = FlightSystemButtonType.Close };
            MinimizeButton.Click += (s, e) => Act(w => w.WindowState = WindowState.Minimized);
            MaximizeButton.Click += (s, e) => Act(w =>
            {
                // Toggles between maximized and normal. The line below then reads the new state,
                // so the button shows the restore icon while the window is maximized and the
                // maximize icon otherwise.
                w.WindowState = w.WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
                MaximizeButton.SetContentIcon(w.WindowState == WindowState.Maximized ? FlightSystemButton.RestoreIconKey : FlightSystemButton.MaximizeIconKey);
            });
            CloseButton.Click += (s, e) => Act(w => w.Close());
            Children.Add(MinimizeButton);
            Children.Add(MaximizeButton);
            Children.Add(CloseButton);
        }

        public FlightSystemButton MinimizeButton { get; }

        public FlightSystemButton MaximizeButton { get; }

        public FlightSystemButton CloseButton { get; }

        private void Act(System.Action<Window> action)
        {
            // The window is looked up on each click, so the group follows whichever window holds
            // it. A group not yet placed in a window ignores clicks.
            var window = Window.GetWindow(this);
            if (window != null)
            {
                action(window);
            }
        }
    }
}
