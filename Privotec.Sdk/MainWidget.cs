using System.Collections.Generic;
using System.Windows;
using Privotec.Sdk.ModuleModel;

namespace Privotec.Sdk
{
    /// <summary>
    /// The main content of a layout window: it shows one page at a time. A page is the widget that
    /// ModuleHost creates under the page name (PageNames), made the first time it is shown and kept
    /// for the next visit; the page argument is handed to the page as its Tag. The page shown is
    /// saved in the layout window's settings (WindowConfig), which it opens with next time.
    /// </summary>
    public class MainWidget : Widget
    {
        private readonly Dictionary<string, Widget> _pages = new Dictionary<string, Widget>();

        /// <summary>
        /// Shows the page; false when no module makes a widget under that name.
        /// </summary>
        public bool GotoPage(string pageName, object arg)
        {
            if (!_pages.TryGetValue(pageName, out var page))
            {
                page = ModuleHost.CreateWidget(pageName, Window.GetWindow(this));
                if (page == null)
                {
                    return false;
                }
                _pages[pageName] = page;
            }
            page.Tag = arg;
            Content = page;
            (Window.GetWindow(this) as LayoutWindow)?.WindowConfig.SetPageName(pageName);
            return true;
        }
    }
}
