using System.Windows.Controls;

namespace Privotec.CompositeControl
{
    /// <summary>
    /// The check box of the login box ("记住密码", "自动登录"), in the platform's check box style.
    /// </summary>
    public class CuteCheckBox : CheckBox
    {
        public CuteCheckBox()
        {
            SetResourceReference(StyleProperty, typeof(CheckBox));
        }
    }
}
