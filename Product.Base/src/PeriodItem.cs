/*
 * Holds one period choice with its command, its dropdown and selection texts, and its period.
 */
using Privotec.CompositeControl;
using Privotec.Core;

namespace Product.Base
{
    public class PeriodItem
    {
        public QuotationBarCommand Command { get; set; }



        public string DropdownText { get; set; } = string.Empty;


        public string SelectionText { get; set; } = string.Empty;

        /// <summary>
        /// Stays trend unless a caller assigns another period.
        /// </summary>
        public Period Period { get; set; } = Periods.trend;

    }
}
