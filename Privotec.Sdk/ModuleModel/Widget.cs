using System.Windows.Controls;

namespace Privotec.Sdk.ModuleModel
{
    /// <summary>
    /// Base of the layout widgets that ModuleHost.CreateWidget creates.
    /// </summary>
    public class Widget : UserControl
    {
    }
}
