using System.Collections.Generic;
using Privotec.UI.Controls;

namespace Flight.Product
{
    /// <summary>
    /// The counter buttons of CompanySelectWindow's chosen company and the one selected; a
    /// button's Tag is its counter.
    /// </summary>
    public class CounterBtnCollection
    {
        private int _selectedIndex;

        public List<CornerButton> CounterBtns { get; } = new List<CornerButton>();

        public int SelectedIndex
        {
            get => _selectedIndex;
            set => _selectedIndex = value;
        }

        /// <summary>
        /// The selected button (null while there are none); setting it selects its index.
        /// </summary>
        public CornerButton Current
        {
            get => _selectedIndex >= 0 && _selectedIndex < CounterBtns.Count ? CounterBtns[_selectedIndex] : null;
            set => _selectedIndex = CounterBtns.IndexOf(value);
        }
    }
}
