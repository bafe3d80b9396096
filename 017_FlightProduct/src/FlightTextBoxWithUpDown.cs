using System.Windows.Controls;

namespace Flight.Product
{
    public class FlightTextBoxWithUpDown : TextBox
    {
    }
}
