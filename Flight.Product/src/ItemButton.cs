using System.Windows.Controls;

namespace Flight.Product
{
    /// <summary>
    /// A button of the shown area of MouseOrderSettingControl: the type marks the items that can
    /// be dragged to reorder the ladder's columns (the hidden area's are plain buttons).
    /// </summary>
    public class ItemButton : Button
    {
    }
}
