using Privotec.UI.Controls;

namespace Privotec.Sdk
{
    /// <summary>
    /// A platform window that holds a page layout. Each one has its own ID; the first one made
    /// with isPrimary set is the program's main window (see LayoutWindowManager).
    /// </summary>
    public class LayoutWindow : PrivotecWindow
    {
        public LayoutWindow(string id, bool isPrimary)
        {
            ID = id;
            IsPrimary = isPrimary;
        }

        public string ID { get; }

        public bool IsPrimary { get; }

        /// <summary>Settings of the window's small charts.</summary>
        public SimplePageConfig RightSmallChartConfig { get; } = new SimplePageConfig();
    }
}
