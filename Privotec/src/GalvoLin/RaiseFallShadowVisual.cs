/*
 * Shades the area between a series line and a horizontal base value: one gradient for runs above
 * the base and another for runs below. PlotToDc first walks the coordinates in order and splits
 * them into runs, each keyed by the X of the point that opens it. A point exactly on the base
 * closes the run before it. When the following point leaves the base, a new run opens that starts
 * at the base point. Each run with two or more points becomes a closed polygon dropped to the base
 * line's screen height and filled with a vertical gradient of the theme color named by RaiseBrush
 * or FallBrush. Optionally the series line is drawn on top, all within a clip to the plot area.
 */
using Privotec.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using GalvoLin.Abstractions;

namespace GalvoLin
{
    /// <summary>
    /// 顯示漲跌陰影
    /// </summary>
    public class RaiseFallShadowVisual : PointsSeriesVisual
    {

        /// <summary>
        /// Backs HoverElement so that the setter can link the element to this series.
        /// </summary>
        private HitElement _hoverElement;

        /// <summary>
        /// 漲顏色
        /// </summary>
        public string RaiseBrush {  get; set; }

        /// <summary>
        /// 跌顏色
        /// </summary>
        public string FallBrush {  get; set; }

        /// <summary>
        /// 漲跌基準
        /// </summary>
        public double RaiseFallBase { get; set; }

        /// <summary>
        /// 畫 Point 線
        /// </summary>
        public bool DrawPointLine { get; set; }

        /// <summary>
        /// 命中視覺
        /// </summary>
        public HitElement HoverElement { get => _hoverElement;
            set
            {
                _hoverElement = value;
                // The assigned value must not be null, because ParentSeries is set on it right
                // away.
                _hoverElement.ParentSeries = this;
            }
        }

        public override void PlotToDc(DrawingContext dc)
        {
            var croods = Croods;
            // Nothing is drawn when there are no coordinates or the visual is disabled.
            if (croods.Count == 0 || !IsVisualEnable) return;

            Dictionary<IVariable, List<Point>> raisePoints = new Dictionary<IVariable, List<Point>>();
            Dictionary<IVariable, List<Point>> fallPoints = new Dictionary<IVariable, List<Point>>();

            // preCrood starts as the first coordinate, so on the first pass each point is compared
            // with itself; index keeps the on-base branch from closing a run on that pass.
            var preCrood = croods[0];
            IVariable xCrood = croods[0].X;
            var index = 0;
            // Trace with base 0 and Y values 0, 2, 3, 0, -1: P0 sets the key to X0. P1 starts
            // rise[X0] = [P0, P1], and P2 extends it. P3 closes it as [P0..P3] and sets the key to
            // X3. P4 starts fall[X3] = [P3, P4].
            foreach (var crood in croods)
            {
                // Exact equality is used for points lying on the base. A sign change between two
                // points starts a new run keyed by the X of the point past the change.
                if(crood.Y.Data == RaiseFallBase)
                {
                    // On the first pass there is no earlier run to close.
                    if(index != 0)
                    {
                        // An on-base point after an above-base point is appended to the open rise
                        // run, so that run's shading returns to the base; after a below-base point
                        // it closes the fall run the same way.
                        if(preCrood.Y.Data > RaiseFallBase)
                        {
                            if (raisePoints.ContainsKey(xCrood))
                            {
                                raisePoints[xCrood].Add(crood.Point);
                            }
                        }
                        else if (preCrood.Y.Data < RaiseFallBase)
                        {
                            if (fallPoints.ContainsKey(xCrood))
                            {
                                fallPoints[xCrood].Add(crood.Point);
                            }
                        }
                    }

                    // The on-base point's X becomes the key for whichever run follows it.
                    xCrood = crood.X;
                }
                else if (crood.Y.Data > RaiseFallBase)
                {
                    // A direct jump across the base without a point on it starts a new run at the
                    // current point, so the segment between the two points falls in neither run.
                    if (preCrood.Y.Data < RaiseFallBase)
                    {
                        xCrood = crood.X;
                    }
                    // When the previous point sat on the base, the run starts from that base
                    // point; the assignment replaces any list already stored under this key.
                    if (preCrood.Y.Data == RaiseFallBase)
                    {
                        raisePoints[xCrood] = new List<Point>() { preCrood.Point };
                    }
                    if (raisePoints.ContainsKey(xCrood))
                    {
                        raisePoints[xCrood].Add(crood.Point);
                    } else
                    {
                        raisePoints[xCrood] = new List<Point>() { crood.Point };
                    }
                }
                else if (crood.Y.Data < RaiseFallBase)
                {
                    if (preCrood.Y.Data > RaiseFallBase)
                    {
                        xCrood = crood.X;
                    }
                    if (preCrood.Y.Data == RaiseFallBase)
                    {
                        fallPoints[xCrood] = new List<Point>() { preCrood.Point };
                    }
                    if (fallPoints.ContainsKey(xCrood))
                    {
                        fallPoints[xCrood].Add(crood.Point);
                    } else
                    {
                        fallPoints[xCrood] = new List<Point>() { crood.Point };
                    }
                }
                preCrood = crood;
                index++;
            }

            //繪製陰影區域
            if (!Tools.TryTransformVisualData<TwoDimensionalContextData>(VisualData, out var td)) return;

            var chartAssembly = Assembly as ChartAssembly;
            // The Y axis is found through GetMappingAxisY and the X axis through FindXById; if
            // either is missing, drawing stops after the runs are collected.
            var continuousAxisY = chartAssembly.GetMappingAxisY(Id) as ContinuousAxis;
            if (continuousAxisY is null) return;


            var discreteAxisX = chartAssembly.FindXById(Id) as DiscreteAxis;
            if (discreteAxisX is null) return;

            // baseY is the screen Y of the X axis start, and the base line's offset is added to
            // it.
            Vector xBase = discreteAxisX.Start;
            var baseY = xBase.Y;

            Rect plotArea = PlotArea;

            dc.PushClip(new RectangleGeometry() { Rect = plotArea });

            foreach (var drawPointsItem in raisePoints)
            {
                // A run with fewer than two points, such as a single point between two base
                // crossings, gives no area and is skipped.
                if (drawPointsItem.Value.Count < 2)
                    continue;

                // The base value's screen offset is the axis vector scaled by (base − Min) /
                // Range.Sum. Example: End − Start of (0, −400), Min 0, Range.Sum 100 and base 25
                // give a factor of 0.25 and an offset Y of −100.
                xBase = Vector.Multiply(continuousAxisY.End - continuousAxisY.Start, (RaiseFallBase - continuousAxisY.Range.Min.Data) / continuousAxisY.Range.Sum);
                var baseOffsetY = xBase.Y;

                var streamGeometry = new StreamGeometry();
                using (var ctxWave = streamGeometry.Open())
                {
                    var points = new List<Point>();
                    // The polygon drops from the base under the first point, follows the run,
                    // returns to the base under the last point, and is closed and filled by
                    // BeginFigure.
                    points.Add(new Point(drawPointsItem.Value[0].X, baseY + baseOffsetY));
                    points.AddRange(drawPointsItem.Value);
                    points.Add(new Point(drawPointsItem.Value[drawPointsItem.Value.Count - 1].X, baseY + baseOffsetY));
                    ctxWave.BeginFigure(points[0], true, true);
                    ctxWave.PolyLineTo(points, false, true);
                }

                // The gradient runs from top to bottom with the theme color at alpha 127 at the
                // top fading to transparent, and the brush opacity of 0.5 halves it again. Color
                // is a struct, so changing col does not alter the theme brush.
                LinearGradientBrush myBrush = new LinearGradientBrush();
                myBrush.StartPoint = new Point(0.5, 0);
                myBrush.EndPoint = new Point(0.5, 1);
                myBrush.Opacity = 0.5;
                GradientStop myGradientStop = new GradientStop();
                myGradientStop.Offset = 0;
                var col = Theme.SolidColorBrushes[RaiseBrush].Color;
                col.A = 127;
                myGradientStop.Color = col;
                myBrush.GradientStops.Add(myGradientStop);
                GradientStop myGradientStop2 = new GradientStop();
                myGradientStop2.Offset = 1;
                col.A = 0;
                myGradientStop2.Color = col;
                myBrush.GradientStops.Add(myGradientStop2);

                dc.DrawGeometry(myBrush, null, streamGeometry);
            }

            foreach (var drawPointsItem in fallPoints)
            {
                if (drawPointsItem.Value.Count < 2)
                    continue;

                xBase = Vector.Multiply(continuousAxisY.End - continuousAxisY.Start, (RaiseFallBase - continuousAxisY.Range.Min.Data) / continuousAxisY.Range.Sum);
                var baseOffsetY = xBase.Y;

                var streamGeometry = new StreamGeometry();
                using (var ctxWave = streamGeometry.Open())
                {
                    var points = new List<Point>();
                    points.Add(new Point(drawPointsItem.Value[0].X, baseY + baseOffsetY));
                    points.AddRange(drawPointsItem.Value);
                    points.Add(new Point(drawPointsItem.Value[drawPointsItem.Value.Count - 1].X, baseY + baseOffsetY));
                    ctxWave.BeginFigure(points[0], true, true);
                    ctxWave.PolyLineTo(points, false, true);
                }

                // The stops are reversed for falls, transparent at the top and alpha 127 at the
                // bottom, so both kinds of shading fade toward the base line.
                LinearGradientBrush myBrush = new LinearGradientBrush();
                myBrush.StartPoint = new Point(0.5, 0);
                myBrush.EndPoint = new Point(0.5, 1);
                myBrush.Opacity = 0.5;
                GradientStop myGradientStop = new GradientStop();
                myGradientStop.Offset = 0;
                var col = Theme.SolidColorBrushes[FallBrush].Color;
                col.A = 0;
                myGradientStop.Color = col;
                myBrush.GradientStops.Add(myGradientStop);
                GradientStop myGradientStop2 = new GradientStop();
                myGradientStop2.Offset = 1;
                col.A = 127;
                myGradientStop2.Color = col;
                myBrush.GradientStops.Add(myGradientStop2);

                dc.DrawGeometry(myBrush, null, streamGeometry);
            }

            //繪製point
            if (DrawPointLine)
            {
                // The figure is opened unfilled, so the Yellow1 brush fills nothing and only the
                // BrushKey pen draws the series line through every coordinate.
                var streamGeometry = new StreamGeometry();
                using (var ct = streamGeometry.Open())
                {
                    ct.BeginFigure(croods[0].Point, false, false);
                    ct.PolyLineTo(croods.Skip(0).Select(it => it.Point).ToList(), true, true);
                }
                var pen = Theme.Pens.MakePen(BrushKey);
                dc.DrawGeometry(Theme.Brushes[BrushKeys.Yellow1], pen, streamGeometry);
            }
            // Removes the plot-area clip pushed before the shading.
            dc.Pop();

        }
    }
}
