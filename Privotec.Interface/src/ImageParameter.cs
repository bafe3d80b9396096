/*
 * Pairs a bitmap with the rectangle it is drawn into.
 */
using System.Windows;
using System.Windows.Media.Imaging;

namespace Privotec.Interface
{
    public class ImageParameter
    {
        public Rect ImageRect { get; set; }

        public BitmapImage ImageSource { get; set; }
    }
}
