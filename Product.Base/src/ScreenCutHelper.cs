using System.Drawing;
using System.Drawing.Drawing2D;

namespace Product.Base
{
    /// <summary>
    /// Picture helpers of the screenshots: a picture scaled to a size (the layout cover images).
    /// </summary>
    public static class ScreenCutHelper
    {
        public static Bitmap ZoomBitMap(Bitmap source, int width, int height)
        {
            var result = new Bitmap(width, height);
            using (var g = Graphics.FromImage(result))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(source, 0, 0, width, height);
            }
            source.Dispose();
            return result;
        }
    }
}
