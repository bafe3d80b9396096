/*
 * Draws each point of a series as a small filled circle with dashed guide lines, clipped to the
 * plot area. For every coordinate that has a double X and that the discrete X axis can place, the
 * groups found at that coordinate pick the guide lines. One choice is a horizontal line across the
 * plot width at the point's height. Any other choice is a vertical line from the axis baseline up
 * to the point. The point's color comes from the brush key returned by Fill, and the Color
 * property also falls back to that key when no explicit color is set.
 */
using GalvoLin.Abstractions;
using Privotec.UI;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace GalvoLin
{
    /// <summary>
    /// 期權利潤分析視覺標記
    /// </summary>
    public class OptionProfitMarkVisual : PointsSeriesVisual
    {
        /// <summary>
        /// The getter falls back in order: an explicit base color, then the theme brush named by
        /// Fill's key, then the C1 brush.
        /// </summary>
        public override Func<Dictionary<string, DataGroup>, Brush> Color
        {
            get
            {
                if (base.Color is not null)
                    return base.Color;

                if (Fill is not null)
                    return (groups) => Theme.Brushes[Fill(groups)];

                return (groups) => Theme.Brushes[BrushKeys.C1];
            }
            set => base.Color = value;
        }

        /// <summary>
        /// Fill defaults to a delegate returning C1, so the Color getter's last fallback is reached
        /// only after Fill has been set to null.
        /// </summary>
        public Func<Dictionary<string, DataGroup>, string> Fill { get; set; } = (groups) => (BrushKeys.C1);

        /// <summary>
        /// 期權名稱
        /// </summary>
        public Func<Tuple<string, string>> GetOptionInfo { get; set; } 

        public override void PlotToDc(DrawingContext dc)
        {
            var croods = Croods;
            if (croods.Count == 0) return;
            // td is not read afterwards; the call only stops drawing when VisualData cannot be
            // turned into two-dimensional context data.
            if (!Tools.TryTransformVisualData<TwoDimensionalContextData>(VisualData, out var td)) return;

            var chartAssembly = Assembly as ChartAssembly;
            // discreteAxisX is used below without a null check, so the series Id must map to a
            // DiscreteAxis.
            var discreteAxisX = chartAssembly.FindXById(Id) as DiscreteAxis;
            var continuousAxisY = chartAssembly.FindYById(Id) as ContinuousAxis;
            // xBase is the X axis start on screen: its X is the left end of horizontal guides and
            // its Y is the foot of vertical guides.
            Vector xBase = discreteAxisX.Start;
            Rect plotArea = PlotArea;

            var lineBrush = Theme.Brushes[BrushKey];
            DoubleCollection dots = new DoubleCollection(new double[] { 3 });
            DashStyle dashStyle = new DashStyle(dots, 1);
            var linePen = Theme.Pens.MakePen(BrushKey, 1, dashStyle);

            // The clip keeps guides and circles that reach past the plot area from showing; the
            // Pop at the end removes it.
            dc.PushClip(new RectangleGeometry() { Rect = plotArea });

            foreach (var crood in croods)
            {
                if (crood.X is not Value<double> x) continue;
                var xData = x.Data;

                // Coordinates whose axis position Tools.IsBad rejects get neither guides nor a
                // circle.
                if (Tools.IsBad(discreteAxisX.GetPosition(crood.X))) continue;

                foreach (var group in GetGroups(crood.X, crood.Y))
                {
                    foreach (var drawType in group.Value.DrawPointLineTypes)
                    {
                        if (drawType == DrawPointLineType.ParallelAxisXCrossPoint)
                            dc.DrawLine(linePen, new Point(xBase.X, crood.Point.Y), new Point(xBase.X + plotArea.Width, crood.Point.Y)); // 水平線
                        else
                            dc.DrawLine(linePen, new Point(crood.Point.X, xBase.Y), crood.Point);
                    }
                }


                //point
                var colorBrushKey = Fill is not null ? Fill(GetGroups(crood.X, crood.Y)) : BrushKeys.C1;
                var pointBrush = Theme.Brushes[colorBrushKey];
                var pointPen = Theme.Pens.MakePen(colorBrushKey);
                var center = new Point(crood.Point.X, crood.Point.Y);
                // Fill and outline both use the brush key returned by Fill, and the circle has a
                // radius of 3.
                dc.DrawEllipse(pointBrush, pointPen, center, 3, 3);
            }

            dc.Pop();
        }
    }
}
