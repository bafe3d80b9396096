using System.Windows.Controls;

namespace Flight.Product
{
    public class MouseOrderSettingWidget : UserControl
    {
    }
}
