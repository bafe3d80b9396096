/*
 * Typed digits go to the inner NumberTextBox, and Step and Clamp bring values into bounds through
 * Limit. The bounds start at the full int range, so nothing is clamped until SetMaxAndMin narrows
 * them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Privotec.CompositeControl
{
    /// <summary>
    /// A whole-number box with up and down buttons, kept inside [min, max] on each step and when
    /// it loses focus.
    /// </summary>
    public class NumberTextBoxSpin : UserControl
    {
        private int min = int.MinValue;
        private int max = int.MaxValue;

        public NumberTextBoxSpin()
        {
            TextBox = new NumberTextBox { VerticalContentAlignment = VerticalAlignment.Center };
            var up = new RepeatButton { Content = "▴", Padding = new Thickness(0), FontSize = 8 };
            var down = new RepeatButton { Content = "▾", Padding = new Thickness(0), FontSize = 8 };
            up.Click += (s, e) => Step(1);
            down.Click += (s, e) => Step(-1);
            TextBox.LostKeyboardFocus += (s, e) => Clamp();
            var buttons = new UniformGrid { Rows = 2, Columns = 1, Width = 16 };
            buttons.Children.Add(up);
            buttons.Children.Add(down);
            var dock = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Right);
            dock.Children.Add(buttons);
            dock.Children.Add(TextBox);
            Content = dock;
        }

        public NumberTextBox TextBox { get; }

        public string Text
        {
            get => TextBox.Text;
            set => TextBox.Text = value;
        }

        /// <summary>
        /// This takes max before min and re-clamps the current text at once unless the box is
        /// empty.
        /// </summary>
        public void SetMaxAndMin(int max, int min)
        {
            this.max = max;
            this.min = min;
            if (TextBox.Text.Length > 0) Clamp();
        }

        private void Step(int delta)
        {
            // Text that does not parse, such as an empty box or a number beyond the int range,
            // leaves value at 0, so the step starts from 0.
            int.TryParse(TextBox.Text, out var value);
            // Widening to long keeps int.MaxValue + 1 from overflowing before Limit brings it back
            // into range.
            TextBox.Text = Limit((long)value + delta).ToString();
        }

        private void Clamp()
        {
            if (long.TryParse(TextBox.Text, out var value)) TextBox.Text = Limit(value).ToString();
        }

        /// <summary>
        /// With min 1 and max 10, 12 becomes 10 and 0 becomes 1; if min exceeds max, the result is
        /// always min.
        /// </summary>
        private int Limit(long value) => (int)System.Math.Max(min, System.Math.Min(max, value));
    }
}
