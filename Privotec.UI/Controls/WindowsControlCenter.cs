using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// The application's open windows, as the trade screens look them up (by type, or a dialog by
    /// its title key).
    /// </summary>
    public class WindowsControlCenter
    {
        public static readonly WindowsControlCenter instance = new WindowsControlCenter();

        /// <summary>
        /// The windows open now, in the order they were opened.
        /// </summary>
        public List<Window> ListWindows
        {
            get
            {
                var app = Application.Current;
                if (app == null)
                {
                    return new List<Window>();
                }
                return app.Dispatcher.CheckAccess()
                    ? app.Windows.OfType<Window>().ToList()
                    : app.Dispatcher.Invoke(() => app.Windows.OfType<Window>().ToList());
            }
        }

        /// <summary>
        /// The open window whose title is the string resource <paramref name="titleKey"/> (or the
        /// key itself); null when there is none.
        /// </summary>
        public Window GetWindow(string titleKey)
        {
            var title = Application.Current?.TryFindResource(titleKey) as string ?? titleKey;
            return ListWindows.FirstOrDefault(w => w.Title == title || w.Title == titleKey);
        }
    }
}
