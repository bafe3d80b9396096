using System.Windows.Controls;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// Combo box helpers: a list that opens scrolled to its chosen item.
    /// </summary>
    public static class ComboBoxExtension
    {
        public static void SetComboBoxAutoScroll(this ComboBox comboBox)
        {
            comboBox.DropDownOpened += (sender, e) =>
            {
                if (comboBox.SelectedItem != null && comboBox.ItemContainerGenerator.ContainerFromItem(comboBox.SelectedItem) is ComboBoxItem item)
                {
                    item.BringIntoView();
                }
            };
        }
    }
}
