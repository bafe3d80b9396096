using System.Windows.Controls;
using Privotec.UI.Controls;

namespace Privotec.Sdk
{
    /// <summary>
    /// The small window: a topmost window of tabs (quotes, positions, ...) the user keeps open
    /// beside or instead of the main window; closing it hides it.
    /// </summary>
    public class SmallWindowWidget
    {
        private static readonly Lazy<SmallWindowWidget> _instance = new Lazy<SmallWindowWidget>(() => new SmallWindowWidget());

        public static SmallWindowWidget Instance => _instance.Value;

        public PrivotecWindow AppWindow { get; }

        public TabControl Tabs { get; } = new TabControl();

        private SmallWindowWidget()
        {
            AppWindow = new PrivotecWindow(true, false) { Title = "小窗口", Width = 360, Height = 480, Topmost = true, Content = Tabs };
            AppWindow.Closing += (s, e) =>
            {
                e.Cancel = true;
                AppWindow.Hide();
            };
        }

        /// <summary>Brings the tab of the given index to the front (no tab of that index: no change).</summary>
        public void ShowSpecialTabWindow(int tabId)
        {
            if (tabId >= 0 && tabId < Tabs.Items.Count)
            {
                Tabs.SelectedIndex = tabId;
            }
        }
    }
}
