using System.Windows;
using System.Windows.Controls;

namespace Privotec.CompositeControl.Trade
{
    /// <summary>
    /// The line under a login input; its brush shows whether the input has the focus.
    /// </summary>
    public class LoginBorder : Border
    {
        public LoginBorder()
        {
            Height = 1;
            BorderThickness = new Thickness(0, 0, 0, 1);
            Margin = new Thickness(0, 0, 0, 8);
            SnapsToDevicePixels = true;
        }
    }
}
