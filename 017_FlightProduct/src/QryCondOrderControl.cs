using System.Windows.Controls;

namespace Flight.Product
{
    public class QryCondOrderControl : UserControl
    {
    }
}
