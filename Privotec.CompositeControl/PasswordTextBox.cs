using System.Windows.Controls;
using Privotec.CompositeControl.Trade;

namespace Privotec.CompositeControl
{
    /// <summary>
    /// The password field of the quote login box.
    /// </summary>
    public class PasswordTextBox : UserControl
    {
        public PasswordTextBox()
        {
            PassWord = new WaterMarkPassword("请输入密码");
            Content = PassWord;
        }

        /// <summary>
        /// The hinted password box inside.
        /// </summary>
        public WaterMarkPassword PassWord { get; }

        public string Text
        {
            get => PassWord.Password;
            set => PassWord.Password = value;
        }
    }
}
