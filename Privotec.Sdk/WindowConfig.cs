namespace Privotec.Sdk
{
    /// <summary>
    /// Settings of a layout window as a whole (LayoutWindow.WindowConfig): the page it shows and the
    /// tab selected on each of its pages, by page index.
    /// </summary>
    public class WindowConfig
    {
        private readonly SimplePageConfig _values;

        public WindowConfig(string filePath)
        {
            _values = new SimplePageConfig(filePath);
        }

        /// <summary>
        /// The index of the tab selected on the page, as text; empty when none is saved.
        /// </summary>
        public string GetSelectedTitle(int pageIndex)
        {
            return _values.GetValue("SelectedTitle_" + pageIndex, string.Empty);
        }

        /// <summary>
        /// The name of the page the window showed last (MainWidget.GotoPage); defaultPage when none is saved.
        /// </summary>
        public string GetPageName(string defaultPage)
        {
            return _values.GetValue("PageName", defaultPage);
        }

        public void SetPageName(string pageName)
        {
            _values.SetValue("PageName", pageName);
        }

        public void SetSelectedTitle(int pageIndex, int selectedIndex)
        {
            _values.SetValue("SelectedTitle_" + pageIndex, selectedIndex.ToString());
        }
    }
}
