using Flight.Base;
using System.Windows;

namespace Flight.Product
{
    /// <summary>
    /// The contract picker the order board shows in a BusinessWindow: VarietySelectingWidget's
    /// market tree and contract grid filled for one product class, with the window's OK and
    /// cancel in place of the widget's own buttons. SelectedContract is the row last chosen.
    /// </summary>
    public class SecuritySelectorCtl : VarietySelectingWidget
    {
        public SecuritySelectorCtl(SecuritySelectorType selectorType, ProductClass productClass) : base(null, productClass)
        {
            SelectorType = selectorType;
            buttonOk.Visibility = Visibility.Collapsed;
            buttonCancle.Visibility = Visibility.Collapsed;
            UpdateSourceData(productClass);
        }

        public SecuritySelectorType SelectorType { get; }
    }
}
