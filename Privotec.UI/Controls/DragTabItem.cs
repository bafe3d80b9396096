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

        /// <summary>The tab's place among its tab control's tabs (-1 outside one).</summary>
        public int CurrentIndex => ItemsControl.ItemsControlFromItemContainer(this)?.ItemContainerGenerator.IndexFromContainer(this) ?? (Parent as ItemsControl)?.Items.IndexOf(this) ?? -1;
    }
}
