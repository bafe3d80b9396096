using System.Windows;
using System.Windows.Controls;

namespace Privotec.CompositeControl
{
    /// <summary>
    /// The underline of a login field, recoloured by its owner as the field gains and loses focus.
    /// </summary>
    public class LoginBorder : Border
    {
        public LoginBorder()
        {
            Height = 1;
            BorderThickness = new Thickness(0, 0, 0, 1);
            SnapsToDevicePixels = true;
        }
    }
}
