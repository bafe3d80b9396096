/*
 * Draws each RectParameter as a plain or rounded rectangle, chosen by its UseDrawRoundedRectangle
 * flag, with the entry's own brush and pen. Each DoPlot replaces the visual's previous content.
 */
using System.Collections.Generic;
using System.Windows.Media;
using Privotec.Interface;

namespace Privotec.BusinessModule
{
    public class RectVisual : DrawingVisual, IRectVisual
    {
        public List<RectParameter> RectParamter { get; set; } = new ();

        public void DoPlot()
        {
            // A null or empty list still opens and closes a context, which clears rectangles left
            // over from an earlier plot.
            if(RectParamter == null || RectParamter.Count == 0)
            {
                RenderOpen().Close();
                return;
            }

            var dc = RenderOpen();

            foreach (var item in RectParamter) 
            {
                if (item.UseDrawRoundedRectangle == true)
                {
                    dc.DrawRoundedRectangle(item.brush, item.pen, item.rect, item.radiusX, item.radiusY);
                }
                else
                {
                    dc.DrawRectangle(item.brush, item.pen, item.rect);
                }
            }

            dc.Close();
        }

        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }
    }
}
