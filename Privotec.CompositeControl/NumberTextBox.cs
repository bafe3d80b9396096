using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Privotec.CompositeControl
{
    /// <summary>
    /// A text box that takes digits only, typed or pasted; ValueChanged reports each new whole
    /// number it holds.
    /// </summary>
    public class NumberTextBox : TextBox
    {
        public NumberTextBox()
        {
            InputMethod.SetIsInputMethodEnabled(this, false);
            DataObject.AddPastingHandler(this, (s, e) =>
            {
                if (!(e.DataObject.GetData(typeof(string)) is string text) || !IsDigits(text))
                {
                    e.CancelCommand();
                }
            });
        }

        /// <summary>
        /// Raised with the number after each change that leaves a number in the box.
        /// </summary>
        public event Action<int> ValueChanged;

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (int.TryParse(Text, out var value))
            {
                ValueChanged?.Invoke(value);
            }
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            e.Handled = !IsDigits(e.Text);
            base.OnPreviewTextInput(e);
        }

        private static bool IsDigits(string text) => text.Length > 0 && text.All(char.IsDigit);
    }
}
