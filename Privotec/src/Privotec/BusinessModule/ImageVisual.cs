/*
 * Draws each image of Paramters into its rectangle and sets linear bitmap scaling on that image's
 * source. Each call replaces the whole previous drawing, except when the list is null.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Privotec.Interface;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// 实现图片绘制
    /// </summary>
    public class ImageVisual : DrawingVisual, IImageVisual, IPaintDrawingVisual
    {
        /// <summary>
        /// 图片绘制参数集
        /// </summary>
        public List<ImageParameter> Paramters { get; set; } = new List<ImageParameter>();

        /// <summary>
        /// 实现IPaintDrawingVisual 绘制接口
        /// </summary>
        public void DoPlot()
        {

            // A null list leaves the previous drawing in place, while an empty list clears the
            // visual.
            if (Paramters == null)
            {
                return;
            }
            DrawingContext dc = this.RenderOpen();

            foreach (var item in Paramters)
            {
                dc.DrawImage(item.ImageSource, item.ImageRect);
                RenderOptions.SetBitmapScalingMode(item.ImageSource, BitmapScalingMode.Linear);
            }
            

            dc.Close();
        }

        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }
    }
}
