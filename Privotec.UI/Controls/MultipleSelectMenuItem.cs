using System.Windows;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// A checkable menu item that leaves its menu open, so several items can be chosen at once; it
    /// can mark itself new as a NewMenuItem does.
    /// </summary>
    public class MultipleSelectMenuItem : NewMenuItem
    {
        public Visibility NewTipsVisibility
        {
            get => ShowNewTips;
            set => ShowNewTips = value;
        }

        public MultipleSelectMenuItem()
        {
            IsCheckable = true;
            StaysOpenOnClick = true;
        }
    }
}
