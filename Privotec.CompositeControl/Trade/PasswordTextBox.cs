using System.Windows;
using System.Windows.Controls;

namespace Privotec.CompositeControl.Trade
{
    /// <summary>
    /// The login window's password input: a WaterMarkPassword whose password reads as Text.
    /// </summary>
    public class PasswordTextBox : UserControl
    {
        public PasswordTextBox(string waterMarkText = null)
        {
            PassWord = new WaterMarkPassword(waterMarkText);
            PassWord.tb_main.PasswordChanged += (s, e) => PasswordChanged?.Invoke(this, e);
            Content = PassWord;
        }

        public WaterMarkPassword PassWord { get; }

        public string Text
        {
            get => PassWord.Password;
            set => PassWord.Password = value;
        }

        public event RoutedEventHandler PasswordChanged;

        public new bool Focus()
        {
            return PassWord.tb_main.Focus();
        }
    }
}
