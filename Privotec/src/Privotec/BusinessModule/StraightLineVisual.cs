/*
 * Strokes the segments of each LineParameter with that parameter's pen, after passing each
 * segment's end points and the pen thickness through ChartHelpers.FixStraightLinePoints. With
 * IsUseDrawLine set, each segment is drawn separately. Otherwise all segments of one parameter go
 * into one geometry, which is drawn with a single call.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Privotec.Interface;

namespace Privotec.BusinessModule
{
    public class StraightLineVisual : DrawingVisual, IStraightLineVisual
    {
        public List<LineParameter> ListLineParameter { get; set; } = new List<LineParameter>();

        public bool IsUseDrawLine { get; set; } = true;
        /// <summary>
        /// Geometries are kept across plots and matched to parameters by position. The list grows
        /// when more parameters arrive and never shrinks.
        /// </summary>
        private List<StreamGeometry> _geometryList = new List<StreamGeometry>();

        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }

        public void DoPlot()
        {
            var drawing = RenderOpen();

            if (IsUseDrawLine)
            {
                foreach (var item in ListLineParameter)
                {
                    foreach (var line in item.Lines)
                    {
                        var points = ChartHelpers.FixStraightLinePoints(line.Start, line.End, item.LinePen.Thickness);
                        drawing.DrawLine(item.LinePen, points[0], points[1]);
                    }
                }
            }
            else
            {
                int countIndex = 0;
                foreach (var item in ListLineParameter)
                {
                    if(_geometryList.Count == countIndex)
                    {
                        _geometryList.Add(new StreamGeometry());
                    }
                    // Old geometry content is cleared before the context refills it with this
                    // plot's segments.
                    _geometryList[countIndex].Clear();
                    using (StreamGeometryContext sgc = _geometryList[countIndex].Open())
                    {
                        foreach (var line in item.Lines)
                        {
                            var points = ChartHelpers.FixStraightLinePoints(line.Start, line.End, item.LinePen.Thickness);
                            // Each segment is its own open, unfilled figure, so segments are not
                            // joined to each other.
                            sgc.BeginFigure(points[0], false, false);
                            sgc.LineTo(points[1], true, false);
                        }
                        sgc.Close();
                    }
                    drawing.DrawGeometry(null, item.LinePen, _geometryList[countIndex]);
                    countIndex++;
                }
            }
            drawing.Close();
        }
    }
}
