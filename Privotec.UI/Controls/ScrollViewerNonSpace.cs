using System.Windows.Controls;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// A scroll viewer of the settings panels: a vertical bar when the content needs one, no horizontal scrolling.
    /// </summary>
    public class ScrollViewerNonSpace : ScrollViewer
    {
        public ScrollViewerNonSpace()
        {
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
        }
    }
}
