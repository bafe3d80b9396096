using System.Windows.Controls;

namespace PrivotecControl
{
    /// <summary>
    /// The caption button that closes a window. Its look is the style keyed by this type in the
    /// theme dictionaries (InstallStyles.xaml).
    /// </summary>
    public class CloseButton : Button
    {
    }
}
