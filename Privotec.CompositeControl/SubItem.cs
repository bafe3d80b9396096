using System.Windows;

namespace Privotec.CompositeControl
{
    /// <summary>
    /// A sub-entry of a settings menu: its caption and the page shown when it is picked.
    /// </summary>
    public class SubItem
    {
        public SubItem(string name, UIElement screen)
        {
            Name = name;
            Screen = screen;
        }

        public string Name { get; }

        public UIElement Screen { get; }

        /// <summary>A red dot beside the caption marks something new on the page.</summary>
        public bool RedPointVisible { get; set; }
    }
}
