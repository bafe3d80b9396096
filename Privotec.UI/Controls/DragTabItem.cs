using System.Windows.Controls;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// A tab of a DragTabControl, coloured from the theme.
    /// </summary>
    public class DragTabItem : TabItem
    {
        public DragTabItem()
        {
            SetResourceReference(ForegroundProperty, BrushKeys.C2);
            SetResourceReference(BackgroundProperty, BrushKeys.Transparent);
        }
    }
}
