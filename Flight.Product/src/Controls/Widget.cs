/*
 * Base panel control whose font family follows the FontKeys.Family resource dynamically.
 */
using System.Windows.Controls;
using Privotec.UI;

namespace Flight.Product.Controls
{
    public class Widget : UserControl
    {
        public Widget()
        {
            this.SetResourceReference(FontFamilyProperty, FontKeys.Family);
        }
    }
}
