using System.Windows.Controls;

namespace PrivotecControl
{
    /// <summary>
    /// The accent button of a page or dialog (install, start, yes, OK). Its look is the style keyed by this type in the
    /// theme dictionaries (InstallStyles.xaml).
    /// </summary>
    public class OkButton : Button
    {
    }
}
