namespace Privotec.Interface
{
    /// <summary>
    /// One entry a layout-page widget adds to its container's menu: its text, whether it shows
    /// checked, what a click does, the text at its right, and the entries below it.
    /// </summary>
    public class DiyMenuItem
    {
        public DiyMenuItem(string header, bool isChecked = false, System.Action action = null, System.Collections.Generic.List<DiyMenuItem> children = null)
        {
            Header = header;
            IsChecked = isChecked;
            Action = action;
            ChildMenuItems = children;
        }

        public string Header { get; set; }

        public bool IsChecked { get; set; }

        public System.Action Action { get; set; }

        public System.Collections.Generic.List<DiyMenuItem> ChildMenuItems { get; set; }

        /// <summary>
        /// The text shown at the entry's right, such as the choice now made among its sub-entries.
        /// </summary>
        public string GestureText { get; set; }
    }
}
