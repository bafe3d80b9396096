using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Privotec.Util
{
    /// <summary>
    /// Help You to get the working screen rectangle.
    /// </summary>
    public class ScreenHelper
    {
        /// <summary>
        /// Dpi can affect the Screen.xxx.Width,Screen.xxx.WorkingArea.width, and need to multiply dpi.
        /// Use this function get the dpi adaptive screen rectangle by the rect parameter.
        /// </summary>
        /// <param name="rect"></param>
        /// <returns></returns>
        public static Rectangle GetDpiAdaptiveWorkingAreaFromRectangle(Rectangle rect)
        {
            // Converts the working area of the screen holding rect from physical pixels to
            // DPI-independent units by dividing by DPI/96. At 144 DPI a 1920-wide area becomes
            // 1280.
            Rectangle screen = System.Windows.Forms.Screen.FromRectangle(rect).WorkingArea;
            // The scale is read from the primary desktop on every call and not cached, unlike
            // OS.get_dpi_scale.
            float dpix = System.Drawing.Graphics.FromHwnd(System.IntPtr.Zero).DpiX / 96.0f;

            Rectangle result = new Rectangle();
            // Casting to int truncates, so fractional results lose up to one unit.
            result.X = (int)(screen.X / dpix);
            result.Y = (int)(screen.Y / dpix);
            result.Width = (int)(screen.Width / dpix);
            result.Height = (int)(screen.Height / dpix);

            return result;
        }

        /// <summary>
        /// Dpi can affect the Screen.xxx.Width,Screen.xxx.WorkingArea.width, and need to multiply dpi.
        /// Use this function get the dpi adaptive screen rectangle by the hwnd parameter.
        /// </summary>
        /// <param name="hwnd"></param>
        /// <returns></returns>
        public static Rectangle GetDpiAdaptiveWorkingAreaFromHandle(System.IntPtr hwnd)
        {
            // Same conversion as the rectangle overload, for the screen that holds the window
            // hwnd.
            Rectangle screen = System.Windows.Forms.Screen.FromHandle(hwnd).WorkingArea;
            float dpix = System.Drawing.Graphics.FromHwnd(System.IntPtr.Zero).DpiX / 96.0f;

            Rectangle result = new Rectangle();
            result.X = (int)(screen.X / dpix);
            result.Y = (int)(screen.Y / dpix);
            result.Width = (int)(screen.Width / dpix);
            result.Height = (int)(screen.Height / dpix);

            return result;
        }

        /// <summary>
        /// Dpi can affect the Screen.xxx.Width,Screen.xxx.WorkingArea.width, and need to multiply dpi.
        /// Get the WorkingArea from parameter point.
        /// </summary>
        /// <param name="point"> The specified point.</param>
        /// <returns></returns>
        public static Rectangle GetDpiAdaptiveWorkingAreaFromPoint(Point point)
        {
            // Same conversion as the rectangle overload, for the screen containing point.
            Rectangle screen = System.Windows.Forms.Screen.FromPoint(point).WorkingArea;
            float dpix = System.Drawing.Graphics.FromHwnd(System.IntPtr.Zero).DpiX / 96.0f;

            Rectangle result = new Rectangle();
            result.X = (int)(screen.X / dpix);
            result.Y = (int)(screen.Y / dpix);
            result.Width = (int)(screen.Width / dpix);
            result.Height = (int)(screen.Height / dpix);

            return result;
        }

        /// <summary>
        /// Dpi can affect the Screen.Cursor.Width,Screen.Cursor.Position.x and so on, and need to divide dpi.
        /// Get the Mouse position adpter to dpi.
        /// </summary>
        /// <returns></returns>
        public static Point GetDpiAdaptiveMousePoint()
        {
            // The cursor position is in physical pixels; dividing by DPI/96 gives WPF units.
            Point result = System.Windows.Forms.Cursor.Position;
            float dpix = Graphics.FromHwnd(System.IntPtr.Zero).DpiX / 96.0f;

            int x = (int)(result.X / dpix);
            int y = (int)(result.Y / dpix);
            result = new Point(x, y);
            return result;
        }

        /// <summary>
        /// whether the point is in WorkingArea.
        /// </summary>
        /// <param name="pointExpected"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static bool IsPointWithinScreen(System.Windows.Point pointExpected, double width, double height)
        {
            float dpix = System.Drawing.Graphics.FromHwnd(System.IntPtr.Zero).DpiX / 96.0f;
            // This goes the other way: WPF units are multiplied by the scale to compare against
            // physical working areas.
            var rec = new System.Drawing.Rectangle((int)(pointExpected.X * dpix), (int)(pointExpected.Y * dpix), (int)(width * dpix), (int)(height * dpix));
            // True only when the whole rectangle fits inside a single screen's working area; a
            // rectangle spanning two monitors fails.
            return Screen.AllScreens.Any(r => r.WorkingArea.Contains(rec));
        }
        
        /// <summary>
        /// The display scaling of the window's screen, e.g. 1.5 at 144 DPI.
        /// </summary>
        public static double SystemDpiScaling(System.IntPtr hwnd)
        {
            using var graphics = Graphics.FromHwnd(hwnd);
            return graphics.DpiX / 96.0;
        }

        /// <summary>
        /// The dpi adaptive working area of the screen that holds <paramref name="window"/>.
        /// </summary>
        public static Rectangle GetDpiAdaptiveWorkingAreaFromWindow(System.Windows.Window window)
        {
            return GetDpiAdaptiveWorkingAreaFromHandle(new System.Windows.Interop.WindowInteropHelper(window).Handle);
        }
    }
}
