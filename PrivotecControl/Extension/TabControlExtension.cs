using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PrivotecControl.Extension
{
    public static class TabControlExtension
    {
        /// <summary>
        /// Collapses the headers of the items added so far; the selected item's content still shows,
        /// and the caller moves between pages by SelectedIndex.
        /// </summary>
        public static void HideHeader(this TabControl tab)
        {
            tab.Items.OfType<TabItem>().ToList().ForEach(t => t.Visibility = Visibility.Collapsed);
        }
    }
}
