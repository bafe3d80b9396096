using System.Reflection;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// The caption bar of the platform's windows; its icon is the program's own.
    /// </summary>
    public class WindowCaptionBar : CaptionBar
    {
        /// <summary>
        /// The program's icon (the entry assembly's), for the caption bars the windows draw themselves.
        /// </summary>
        public static ImageSource CreateIconImageSource()
        {
            using var icon = System.Drawing.Icon.ExtractAssociatedIcon((Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).Location);
            return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }
    }
}
