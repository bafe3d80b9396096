using System.Windows;
using System.Windows.Controls;

namespace Privotec.CompositeControl.Trade
{
    /// <summary>
    /// The trade password field of the login windows: a password box with a grey hint.
    /// </summary>
    public class PasswordTextBox : UserControl
    {
        private readonly WaterMarkPassword password;

        public PasswordTextBox(string waterMarkText)
        {
            password = new WaterMarkPassword(waterMarkText);
            password.tb_main.PasswordChanged += (s, e) => PasswordChanged?.Invoke(this, e);
            Content = password;
        }

        /// <summary>
        /// Raised whenever the password changes.
        /// </summary>
        public event RoutedEventHandler PasswordChanged;

        public string Text
        {
            get => password.Password;
            set => password.Password = value;
        }

        public new bool Focus() => password.tb_main.Focus();
    }
}
