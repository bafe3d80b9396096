namespace Product.Base
{
    /// <summary>
    /// An extra entry of a layout tab's menu that updates itself when the menu opens (for the tab
    /// control and the tab it opens on).
    /// </summary>
    public interface IDiyMenuItem
    {
        void OnNotifyContextMenuOpening(DiyHeadTabControl tabControl, DiyHeadTabItem tabItem);
    }
}
