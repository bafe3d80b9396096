using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Product.Base
{
    /// <summary>
    /// A combo box whose items show one text in the drop-down list (DropdownText) and another in
    /// the box once chosen (SelectionText), as the chart group's trend-days and period items carry.
    /// </summary>
    public class DualDisplayComboBox : ComboBox
    {
        public DualDisplayComboBox()
        {
            ItemTemplateSelector = new DualTemplateSelector();
        }

        private class DualTemplateSelector : DataTemplateSelector
        {
            private static readonly DataTemplate DropdownTemplate = Create("DropdownText");
            private static readonly DataTemplate SelectionTemplate = Create("SelectionText");

            private static DataTemplate Create(string path)
            {
                var text = new FrameworkElementFactory(typeof(TextBlock));
                text.SetBinding(TextBlock.TextProperty, new Binding(path));
                return new DataTemplate { VisualTree = text };
            }

            /// <summary>An item inside a ComboBoxItem is in the drop-down list; otherwise it is the selection box.</summary>
            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                for (var element = container; element != null; element = System.Windows.Media.VisualTreeHelper.GetParent(element))
                {
                    if (element is ComboBoxItem) return DropdownTemplate;
                    if (element is ComboBox) break;
                }
                return SelectionTemplate;
            }
        }
    }
}
