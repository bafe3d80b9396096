using System.Collections.Generic;
using Privotec.UI.Controls;

namespace Flight.Product
{
    /// <summary>
    /// The company buttons of CompanySelectWindow and the one selected; the selected button's Tag
    /// is its company.
    /// </summary>
    public class CompanyBtnCollection
    {
        private int _selectedIndex;

        public List<CompanyButton> CompanyBtns { get; } = new List<CompanyButton>();

        public int SelectedIndex
        {
            get => _selectedIndex;
            set => _selectedIndex = value;
        }

        /// <summary>
        /// The selected button (null while there are none); setting it selects its index.
        /// </summary>
        public CompanyButton Current
        {
            get => _selectedIndex >= 0 && _selectedIndex < CompanyBtns.Count ? CompanyBtns[_selectedIndex] : null;
            set => _selectedIndex = CompanyBtns.IndexOf(value);
        }

        public Flight.Base.ICompany CurrentCompany => Current?.Tag as Flight.Base.ICompany;
    }
}
