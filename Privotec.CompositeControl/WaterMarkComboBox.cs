using System.Windows.Controls;

namespace Privotec.CompositeControl
{
    /// <summary>
    /// The platform's drop-down list of the trade windows.
    /// </summary>
    public class WaterMarkComboBox : ComboBox
    {
    }
}
