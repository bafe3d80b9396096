using System.Windows;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// The platform's window; helpers such as the keyboard helper bind to it.
    /// </summary>
    public class PrivotecWindow : Window
    {
    }
}
