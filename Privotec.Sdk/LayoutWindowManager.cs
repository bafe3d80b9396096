using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Privotec.Sdk
{
    /// <summary>
    /// Makes the layout windows and keeps the open ones: the primary window, and which one the
    /// mouse is over.
    /// </summary>
    public static class LayoutWindowManager
    {
        public static List<LayoutWindow> AllWindows { get; } = new List<LayoutWindow>();

        public static LayoutWindow PrimaryWindow { get; private set; }

        public static LayoutWindow MakeLayoutWindow(string id, bool isPrimary)
        {
            var window = new LayoutWindow(id, isPrimary);
            AllWindows.Add(window);
            if (isPrimary)
            {
                PrimaryWindow = window;
            }
            return window;
        }

        public static void RemoveWindow(LayoutWindow window)
        {
            AllWindows.Remove(window);
        }

        /// <summary>
        /// The open layout window under the mouse pointer; the primary window when none is.
        /// </summary>
        public static LayoutWindow GetWindowWithInCursor()
        {
            return AllWindows.LastOrDefault(w => w.IsVisible && new Rect(0, 0, w.ActualWidth, w.ActualHeight).Contains(Mouse.GetPosition(w))) ?? PrimaryWindow;
        }
    }
}
