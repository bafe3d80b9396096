/*
    繪製浮水印圖層
*/
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Privotec.Interface;
using Privotec.UI;
using Privotec.Util;

namespace Privotec.BusinessModule
{
    public class WaterMarkVisual : DrawingVisual, IPaintDrawingVisual
    {
        /// <summary>
        /// Image paths are resolved against the application base directory, with one file per
        /// theme.
        /// </summary>
        private string _imgBlackPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "res\\WaterMark\\WaterMark_Black.png");

        private string _imgWhitePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "res\\WaterMark\\WaterMark_White.png");

        /// <summary>
        /// Each image is loaded on first use for its theme and then reused for later plots.
        /// </summary>
        private BitmapImage _blackWaterMark;

        private BitmapImage _whiteWaterMark;

        /// <summary>
        /// Fixed drawn size: DrawImage stretches the bitmap to 262 by 40, whatever its pixel size.
        /// </summary>
        private double _imageWidth = 262;

        private double _imageHeight = 40;

        public Rect plotArea { get; set; }

        private BitmapImage _waterMarkImage
        {
            get
            {
                // Only the theme named ThemeLight gets the white image; every other theme gets the
                // black one.
                if(ResourcesManager.Current.ThemeName.Equals("ThemeLight"))
                {
                    if (_whiteWaterMark is null)
                        _whiteWaterMark = new BitmapImage(new Uri(_imgWhitePath));
                    return _whiteWaterMark;
                }
                else
                {
                    if (_blackWaterMark is null)
                        _blackWaterMark = new BitmapImage(new Uri(_imgBlackPath));
                    return _blackWaterMark;
                }
            }
        }

        public WaterMarkVisual() { }

        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }

        public void DoPlot()
        {
            var drawing = RenderOpen();

            try
            {
                // 計算繪製起始點，讓浮水印置中
                var imageRect = new Rect(new Point(plotArea.Left + (plotArea.Width / 2) - (_imageWidth / 2),
                    plotArea.Top + (plotArea.Height / 2) - (_imageHeight / 2)), new Size(_imageWidth, _imageHeight));
                // Example: a plot area at left 100, top 50, sized 600 by 400, places the image at
                // (269, 230), with its centre on the area's centre.
                drawing.DrawImage(_waterMarkImage, imageRect);
            }
            catch (Exception ex)
            {
                // Any exception while loading or drawing the image is logged, and the plot ends
                // without a watermark.
                APMLogger.AddQuoteExceptionAndLocal(ex, $"{nameof(DoPlot)}.{nameof(WaterMarkVisual)}");
            }

            // Closing outside the try replaces the previous content even when drawing failed.
            drawing.Close();
        }
    }
}
