using System.Windows.Controls;
using System.Windows.Input;

namespace Privotec.DrawLineTool.UIControl
{
    /// <summary>
    /// A text box for a whole number (hour, minute, second of an anchor point): only digits can be
    /// typed, and the mouse wheel steps the value within Minimum and Maximum.
    /// </summary>
    public class NumbiricTextBox : TextBox
    {
        public int Minimum { get; set; } = 0;

        public int Maximum { get; set; } = 59;

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            foreach (var c in e.Text)
            {
                if (!char.IsDigit(c))
                {
                    e.Handled = true;
                    return;
                }
            }

            base.OnPreviewTextInput(e);
        }

        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            int.TryParse(Text, out var value);
            value += e.Delta > 0 ? 1 : -1;
            if (value > Maximum)
            {
                value = Minimum;
            }
            else if (value < Minimum)
            {
                value = Maximum;
            }

            Text = value.ToString("00");
            base.OnPreviewMouseWheel(e);
        }
    }
}
