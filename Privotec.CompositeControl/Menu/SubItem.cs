namespace Privotec.CompositeControl
{
    /// <summary>
    /// A page under a side-menu entry: its caption and the screen the frame shows for it.
    /// </summary>
    public class SubItem
    {
        public SubItem(string name, object screen)
        {
            Name = name;
            Screen = screen;
        }

        public string Name { get; }

        public object Screen { get; }

        /// <summary>
        /// A red dot beside the caption (something new on the page).
        /// </summary>
        public bool RedPointVisible { get; set; }
    }
}
