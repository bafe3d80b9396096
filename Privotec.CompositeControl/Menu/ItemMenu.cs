using System.Collections.Generic;

namespace Privotec.CompositeControl
{
    /// <summary>
    /// A side-menu entry: a caption with either its own screen or a list of pages.
    /// </summary>
    public class ItemMenu
    {
        public ItemMenu(string header, object screen)
        {
            Header = header;
            Screen = screen;
            SubItems = new List<SubItem>();
        }

        public ItemMenu(string header, List<SubItem> subItems)
        {
            Header = header;
            SubItems = subItems ?? new List<SubItem>();
        }

        public string Header { get; }

        public object Screen { get; }

        public List<SubItem> SubItems { get; }

        /// <summary>
        /// A red dot beside the caption.
        /// </summary>
        public bool RedPointVisible { get; set; }
    }
}
