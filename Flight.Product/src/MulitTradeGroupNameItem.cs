/*
 * A menu item whose header places the group name and the strategy name side by side, the second 4
 * units to the right and in the secondary colour. Both texts start empty and are read and written
 * through the two string properties. The two-argument constructor chains to the parameterless one,
 * so the header exists before the texts are set.
 */
using Privotec.UI;
using System.Windows;
using System.Windows.Controls;

namespace Flight.Product
{
    /// <summary>
    /// A disabled title row of the multi-account menu: a group name (or a section title such as
    /// "交易组") and, after it, the group's order strategy.
    /// </summary>
    public class MulitTradeGroupNameItem : MenuItem
    {
        private readonly TextBlock _groupName = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
        private readonly TextBlock _orderStrategyName = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4, 0, 0, 0) };

        public MulitTradeGroupNameItem()
        {
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(_groupName);
            panel.Children.Add(_orderStrategyName);
            // Resource references rather than fixed brushes, so both colours follow a theme
            // change.
            _groupName.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.C1);
            _orderStrategyName.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.C2);
            Header = panel;
        }

        public MulitTradeGroupNameItem(string groupName, string orderStrategyName) : this()
        {
            GroupName = groupName;
            OrderStrategyName = orderStrategyName;
        }

        public string GroupName
        {
            get => _groupName.Text;
            set => _groupName.Text = value;
        }

        public string OrderStrategyName
        {
            get => _orderStrategyName.Text;
            set => _orderStrategyName.Text = value;
        }
    }
}
