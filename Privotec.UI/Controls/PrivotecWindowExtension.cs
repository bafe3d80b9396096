using System;
using System.Windows;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// Keeping a window on the screen; closing it with Esc.
    /// </summary>
    public static class PrivotecWindowExtension
    {
        /// <summary>
        /// Esc closes the window.
        /// </summary>
        public static void EnableEscapeQuit(this Window window)
        {
            window.PreviewKeyDown += (s, e) =>
            {
                if (e.Key == System.Windows.Input.Key.Escape)
                {
                    e.Handled = true;
                    window.Close();
                }
            };
        }

        /// <summary>
        /// Shrinks the window to the work area (the screen less the task bar) if it is larger, and
        /// moves it back inside.
        /// </summary>
        public static void LimitWindowSize(this Window window)
        {
            var area = SystemParameters.WorkArea;
            window.MaxWidth = area.Width;
            window.MaxHeight = area.Height;
            if (!double.IsNaN(window.Width) && window.Width > area.Width)
            {
                window.Width = area.Width;
            }
            if (!double.IsNaN(window.Height) && window.Height > area.Height)
            {
                window.Height = area.Height;
            }
            if (!double.IsNaN(window.Left))
            {
                window.Left = Math.Max(area.Left, Math.Min(window.Left, area.Right - Math.Min(window.ActualWidth, area.Width)));
            }
            if (!double.IsNaN(window.Top))
            {
                window.Top = Math.Max(area.Top, Math.Min(window.Top, area.Bottom - Math.Min(window.ActualHeight, area.Height)));
            }
        }
    }
}
