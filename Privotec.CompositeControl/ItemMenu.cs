using System.Collections.Generic;
using System.Windows;

namespace Privotec.CompositeControl
{
    /// <summary>
    /// A top entry of a settings menu: its caption and either one page or a list of sub-entries,
    /// each with its own page.
    /// </summary>
    public class ItemMenu
    {
        public ItemMenu(string header, UIElement screen)
        {
            Header = header;
            Screen = screen;
        }

        public ItemMenu(string header, List<SubItem> subItems)
        {
            Header = header;
            SubItems = subItems ?? new List<SubItem>();
        }

        public string Header { get; }

        /// <summary>The page of an entry without sub-entries, else null.</summary>
        public UIElement Screen { get; }

        /// <summary>The sub-entries, or null for an entry with one page.</summary>
        public List<SubItem> SubItems { get; }

        /// <summary>A red dot beside the caption marks something new under the entry.</summary>
        public bool RedPointVisible { get; set; }
    }
}
