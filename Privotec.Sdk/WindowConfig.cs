namespace Privotec.Sdk
{
    /// <summary>
    /// Settings of a layout window as a whole (LayoutWindow.WindowConfig): the tab selected on each
    /// of its pages, by page index.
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

        public void SetSelectedTitle(int pageIndex, int selectedIndex)
        {
            _values.SetValue("SelectedTitle_" + pageIndex, selectedIndex.ToString());
        }
    }
}
