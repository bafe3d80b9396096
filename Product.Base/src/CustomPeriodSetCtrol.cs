using System.Windows;
using System.Windows.Controls;
using Privotec.Core;
using Privotec.Sdk;

namespace Product.Base
{
    /// <summary>
    /// The custom-period panel of the chart bar: a count and a unit (seconds, minutes, days) make a
    /// period that joins the periods the bar offers (personal setting periods/all_period).
    /// </summary>
    public class CustomPeriodSetCtrol : UserControl
    {
        private static readonly (string Name, Period Unit)[] Units = { ("秒", Periods.five_sec), ("分", Periods.one_min), ("日", Periods.day) };

        private readonly TextBox _count = new TextBox { Width = 60, Text = "2", Margin = new Thickness(4) };
        private readonly ComboBox _unit = new ComboBox { Width = 60, Margin = new Thickness(4) };
        private readonly TextBlock _tip = new TextBlock { Margin = new Thickness(4) };

        public CustomPeriodSetCtrol()
        {
            foreach (var unit in Units) _unit.Items.Add(unit.Name);
            _unit.SelectedIndex = 1;
            var add = new Button { Content = "添加", Margin = new Thickness(4), Padding = new Thickness(8, 2, 8, 2) };
            add.Click += (s, e) => _tip.Text = AddPeriod(_count.Text, _unit.SelectedIndex);
            var row = new StackPanel { Orientation = Orientation.Horizontal };
            row.Children.Add(_count);
            row.Children.Add(_unit);
            row.Children.Add(add);
            var panel = new StackPanel { Margin = new Thickness(12) };
            panel.Children.Add(row);
            panel.Children.Add(_tip);
            Content = panel;
        }

        /// <summary>Adds the period of that count and unit to the offered periods; the text tells the outcome.</summary>
        private static string AddPeriod(string countText, int unitIndex)
        {
            if (!int.TryParse(countText, out int count) || count <= 0 || count > 0xFFF || unitIndex < 0)
            {
                return "请输入有效的周期数";
            }
            var unit = Units[unitIndex];
            var period = new Period((unit.Unit.Id() & 0xF000) | count, count + unit.Name);
            var periods = Helpers.GetAllPeiods(false);
            if (periods.Any(p => p.Id() == period.Id()))
            {
                return "该周期已存在";
            }
            periods.Add(period);
            personal_center.instance.SetValue("periods/all_period", string.Concat(Helpers.SortListPeriod(periods).Select(p => $"{p.Id()}|{p.name},")));
            return "已添加" + period.name;
        }
    }
}
