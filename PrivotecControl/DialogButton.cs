using System.Windows.Controls;

namespace PrivotecControl
{
    /// <summary>
    /// The secondary button of a page or dialog (choose path, no). Its look is the style keyed by this type in the
    /// theme dictionaries (InstallStyles.xaml).
    /// </summary>
    public class DialogButton : Button
    {
    }
}
