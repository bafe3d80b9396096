using System.Windows.Controls;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// A checkable menu item that leaves its menu open, so several items can be chosen at once.
    /// </summary>
    public class MultipleSelectMenuItem : MenuItem
    {
        public MultipleSelectMenuItem()
        {
            IsCheckable = true;
            StaysOpenOnClick = true;
        }
    }
}
