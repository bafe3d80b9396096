/*
 * Hosts a new KeyBoardOrderSettingControl as the content of a Widget.
 */
using Flight.Product.Controls;

namespace Flight.Product
{
    public class KeyBoardOrderSettingWidget:Widget
    {
        public KeyBoardOrderSettingWidget()
        {
            Content = new KeyBoardOrderSettingControl();
        }
    }
}
