using System.Windows;
using System.Windows.Controls;

namespace Privotec.CompositeControl.Trade
{
    /// <summary>
    /// One row of the login window: an icon and its input side by side.
    /// </summary>
    public class LoginStackpanel : StackPanel
    {
        public LoginStackpanel()
        {
            Orientation = Orientation.Horizontal;
            Height = 32;
            Margin = new Thickness(0, 8, 0, 0);
            VerticalAlignment = VerticalAlignment.Center;
        }
    }
}
