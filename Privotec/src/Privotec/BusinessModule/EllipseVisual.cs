/*
 * Draws one ellipse inscribed in each rectangle of RectParamter, filled with that entry's brush
 * and outlined with its pen.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Privotec.Interface;

namespace Privotec.BusinessModule
{
    public class EllipseVisual : DrawingVisual, IRectVisual, IPaintDrawingVisual
    {
        public List<RectParameter> RectParamter { get; set; } = new List<RectParameter>();

        public void DoPlot()
        {
            // A null or empty list still opens and closes the render context, which clears
            // whatever was drawn before.
            if (RectParamter == null || RectParamter.Count == 0)
            {
                this.RenderOpen().Close();
                return;
            }
            DrawingContext dc = this.RenderOpen();
            foreach (var item in RectParamter)
            {
                // Centre and radii come from the rectangle; Left 10, Top 20, Width 40 and Height
                // 30 give centre (30, 35) and radii 20 and 15.
                Point pCenter = new Point(((item.rect.Left + item.rect.Right) / 2), ((item.rect.Top + item.rect.Bottom) / 2));
                double x = (item.rect.Right - item.rect.Left) / 2; ;
                double y = (item.rect.Bottom - item.rect.Top) / 2;
                dc.DrawEllipse(item.brush, item.pen, pCenter, x, y);
            }
            dc.Close();
        }

        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }
    }
}
