namespace Privotec.Interface
{
    /// <summary>
    /// One entry a layout-page widget adds to its container's menu: its text, whether it shows
    /// checked, what a click does, and the entries below it.
    /// </summary>
    public class DiyMenuItem
    {
        public DiyMenuItem(string header, bool isChecked, System.Action action, System.Collections.Generic.List<DiyMenuItem> children = null)
        {
            Header = header;
            IsChecked = isChecked;
            Action = action;
            Children = children;
        }

        public string Header { get; set; }

        public bool IsChecked { get; set; }

        public System.Action Action { get; set; }

        public System.Collections.Generic.List<DiyMenuItem> Children { get; set; }
    }
}
