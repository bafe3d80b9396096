/*
 * Draws a three-anchor wave ruler: a leg from A to B, a leg from B to C, and horizontal levels at
 * C offset by scaled multiples of the A-to-B price difference. Anchor screen Y values become
 * prices through ChartFunction, and each level price is converted back to a screen Y to draw it.
 * While a third anchor at (-1,-1) marks it as not yet placed, only the first leg and its labels
 * are drawn. Draw threads lastY by reference through DrawLine so the vertical spine at C reaches
 * the farthest level drawn, and any segment crossing the plot area sets Shareable. Contains
 * hit-tests only the two legs.
 */
using System.Windows;
using System.Windows.Media;
using Privotec.DrawLineTool.Util;
using Privotec.DrawLineTool.Model;
using Privotec.DrawLineTool.UI;

namespace Privotec.DrawLineTool.Graphics
{
    /// <summary>
    /// A wave ruler drawing.
    /// </summary>
    public class GraphicsWaveRuler : GraphicsMultiScaleLinesBase
    {
        /// <summary>
        /// The third anchor starts at (-1,-1) here; Draw treats (-1,-1) as the mark for a third
        /// point not yet placed.
        /// </summary>
        public GraphicsWaveRuler() : this(new Point(), new Point(), new Point(-1, -1))
        {
        }
        /// <summary>
        /// ID
        /// </summary>
        public override int ID
        {
            get;
        } = 89;

        public override string Name
        {
            get;
        } = "波浪尺";

        public GraphicsWaveRuler(Point first_point1, Point second_point1, Point third_point)
            : base(first_point1, second_point1, third_point)
        {
            // Style and extension flags are copied from the wave-ruler defaults; the scale levels
            // come from the stored default LinePropertyConfigs.
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.WaveRuler.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.WaveRuler.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.WaveRuler.LineThickness;
            IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.WaveRuler.IsShowTextMark;
            IsExtendLeftLine = NewLinePropertyManger.NewDrawlineDefaultProperty.WaveRuler.IsExtendLeftLine;
            IsExtendRightLine = NewLinePropertyManger.NewDrawlineDefaultProperty.WaveRuler.IsExtendRightLine;
            SetDefaultValue(NewLinePropertyManger.NewDrawlineDefaultProperty.WaveRuler.LinePropertyConfigs, new WaveRuler());
        }

        /// <summary>
        /// 恢复默认设置值
        /// </summary>
        public override void ResetDefaultValue()
        {
            // Builds a new WaveRuler and initialises its configs, so the levels are reset from
            // that fresh object rather than from the stored default property.
            WaveRuler ruler = new WaveRuler();
            ruler.InitLinePropertyConfigs();
            SetDefaultValue(ruler.LinePropertyConfigs, null);
        }

        /// <summary>
        /// 画图方法
        /// </summary>
        /// <param name="drawingContext"></param>
        public override void Draw(DrawingContext drawingContext)
        {
            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            // With no extension, the ruler is culled when all three anchors lie past the same left
            // or right edge.
            if (!IsExtendLeftLine && !IsExtendRightLine)
            {
                if ((_firstPoint.X < plotArea.Left && _secondPoint.X < plotArea.Left && _thirdPoint.X < plotArea.Left) || (_firstPoint.X > plotArea.Right && _secondPoint.X > plotArea.Right && _thirdPoint.X > plotArea.Right))
                {
                    return;
                }
            }
            // With only the left extension, the ruler is culled only when all anchors are left of
            // the plot, since the levels would then extend further left out of view; the next
            // check mirrors this for the right.
            if (IsExtendLeftLine && !IsExtendRightLine && _firstPoint.X < plotArea.Left && _secondPoint.X < plotArea.Left && _thirdPoint.X < plotArea.Left)
            {
                return;
            }
            if (!IsExtendLeftLine && IsExtendRightLine && _firstPoint.X > plotArea.Right && _secondPoint.X > plotArea.Right && _thirdPoint.X > plotArea.Right)
            {
                return;
            }

            // The chart's digit format is used for every price label, so labels match the axis
            // precision.
            string formatString = ChartFunction.GetDigit();

            DrawTwoPointLine(drawingContext, _linePen, _firstPoint, _secondPoint);
            if (DrawlineUtil.IsLineCrossPlotArea(plotArea, _firstPoint, _secondPoint))
            {
                Shareable = true;
            }
            // priceA is needed even when labels are hidden, because the level spacing and the
            // ratio use it.
            double priceA = ChartFunction.GetYValueByMouseY(_firstPoint.Y);
            // A null IsShowTextMark hides the labels, the same as false.
            if (IsShowTextMark.HasValue)
            {
                if (IsShowTextMark.Value)
                {
                    FormattedText formattedText = DrawLineChartHelpers.GetFormattedText(priceA.ToString(formatString), _lineBrush, Theme.Fonts[FontKeys.Smallest]);
                    Point textMiddlePoint = new Point(_firstPoint.X + 5, _firstPoint.Y - 3);
                    drawingContext.DrawText(formattedText, textMiddlePoint);
                }
            }

            double priceB = ChartFunction.GetYValueByMouseY(_secondPoint.Y);
            if (IsShowTextMark.HasValue)
            {
                if (IsShowTextMark.Value)
                {
                    FormattedText fomattedText2 = DrawLineChartHelpers.GetFormattedText(priceB.ToString(formatString), _lineBrush, Theme.Fonts[FontKeys.Smallest]);
                    Point textMiddlePoint2 = new Point(_secondPoint.X + 5, _secondPoint.Y - 3);
                    drawingContext.DrawText(fomattedText2, textMiddlePoint2);
                }
            }

            // (-1,-1) is the not-yet-placed marker set by the default constructor, so only the
            // A-to-B leg is drawn.
            if (_thirdPoint.X == -1 && _thirdPoint.Y == -1)
            {
                base.Draw(drawingContext);
                return;
            }
            DrawTwoPointLine(drawingContext, _linePen, _secondPoint, _thirdPoint);
            if (DrawlineUtil.IsLineCrossPlotArea(plotArea, _secondPoint, _thirdPoint))
            {
                Shareable = true;
            }

            double priceC = ChartFunction.GetYValueByMouseY(_thirdPoint.Y);
            if (IsShowTextMark.HasValue)
            {
                if (IsShowTextMark.Value)
                {
                    // The label is the retracement of leg B-to-C against leg A-to-B: A=10, B=12,
                    // C=11 gives (11 - 12) / (12 - 10) * 100 = -50.00%; when A and B have equal
                    // prices the double division yields infinity or NaN.
                    FormattedText formattedText3 = DrawLineChartHelpers.GetFormattedText(((priceC - priceB) / (priceB - priceA) * 100).ToString("F2") + "%", _lineBrush, Theme.Fonts[FontKeys.Smallest]);
                    Point textMiddlePoint3 = new Point(_thirdPoint.X - formattedText3.Width - 3, _thirdPoint.Y);
                    drawingContext.DrawText(formattedText3, textMiddlePoint3);
                }
            }

            // The sign of priceDiff tells DrawLine which way to move lastY.
            double priceDiff = priceB - priceA;
            double lastY = _thirdPoint.Y;
            int lineWidth = 10;
            // The scale-0 level at priceC is always drawn and seeds lastY with C's Y before the
            // configured levels.
            DrawLine(drawingContext, 0, priceC, 0, lineWidth, formatString, true, plotArea, ref lastY);
            foreach (LinePropertyConfig scl in LineConfigs)
            {
                DrawLine(drawingContext, priceDiff, priceC, scl.Scale, lineWidth, formatString, scl.IsChecked, plotArea, ref lastY);
            }
            // The spine runs from C to lastY, the level farthest from C in the direction of the
            // A-to-B move.
            DrawTwoPointLine(drawingContext, _linePen, new Point(_thirdPoint.X, _thirdPoint.Y), new Point(_thirdPoint.X, lastY));
            if (SettingKeyPoints)
            {
                // Index labels sit 20 left of and 30 above each anchor.
                DrawKeyPointIndex(drawingContext, 1, new Point(_firstPoint.X - 20, _firstPoint.Y - 30), _lineBrush);
                DrawKeyPointIndex(drawingContext, 2, new Point(_secondPoint.X - 20, _secondPoint.Y - 30), _lineBrush);
                DrawKeyPointIndex(drawingContext, 3, new Point(_thirdPoint.X - 20, _thirdPoint.Y - 30), _lineBrush);
            }
            base.Draw(drawingContext);
        }

        /// <summary>
        /// 检测是否包含点
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public override bool Contains(Point point)
        {
            // A first anchor at (0,0) is treated as not placed yet, so nothing can be hit.
            if (_firstPoint.X == 0 && _firstPoint.Y == 0)
            {
                return false;
            }
            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            if (!IsExtendLeftLine && !IsExtendRightLine)
            {
                if ((_firstPoint.X < plotArea.Left && _secondPoint.X < plotArea.Left && _thirdPoint.X < plotArea.Left) || (_firstPoint.X > plotArea.Right && _secondPoint.X > plotArea.Right && _thirdPoint.X > plotArea.Right))
                {
                    return false;
                }
            }
            if (IsExtendLeftLine && !IsExtendRightLine && _firstPoint.X < plotArea.Left && _secondPoint.X < plotArea.Left && _thirdPoint.X < plotArea.Left)
            {
                return false;
            }
            if (!IsExtendLeftLine && IsExtendRightLine && _firstPoint.X > plotArea.Right && _secondPoint.X > plotArea.Right && _thirdPoint.X > plotArea.Right)
            {
                return false;
            }
            // Sets the shared _lineGeometry to the first leg as a side effect of the hit test.
            _lineGeometry.StartPoint = _firstPoint;
            _lineGeometry.EndPoint = _secondPoint;
            if (IsContainsPoint(point, _firstPoint, _secondPoint))
            {
                return true;
            }
            // The level lines and the spine are not hit-tested, only the two legs.
            if (IsContainsPoint(point, _secondPoint, _thirdPoint))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Draws one level when isChecked: its price is priceC plus scale times priceDiff,
        /// converted to a screen Y and drawn 10 either side of C's X, or out to the plot edge on an
        /// extended side. Unchecked levels draw nothing and leave lastY unchanged.
        /// </summary>
        private void DrawLine(DrawingContext drawingContext, double priceDiff, double priceC, double scale, double lineWidth,
            string formatString, bool isChecked, Rect plotArea, ref double lastY)
        {
            if (isChecked)
            {
                // With A=10, B=12, C=11 and scale 0.618, priceD = 0.618 * 2 + 11 = 12.236.
                double priceD = scale * priceDiff + priceC;
                ChartFunction.GetMouseYbyYValue(priceD, out double y);
                double x1 = _thirdPoint.X - lineWidth;
                double x2 = _thirdPoint.X + lineWidth;
                if (IsExtendLeftLine)
                {
                    x1 = plotArea.Left;
                }

                if (IsExtendRightLine)
                {
                    x2 = plotArea.Right;
                }
                // Testing !Shareable first skips the crossing test once any earlier segment has
                // set the flag.
                if (!Shareable && DrawlineUtil.IsLineCrossPlotArea(plotArea, new Point(x1, y), new Point(x2, y)))
                {
                    Shareable = true;
                }
                DrawTwoPointLine(drawingContext, _linePen, new Point(x1, y), new Point(x2, y));

                if (IsShowTextMark.HasValue)
                {
                    if (IsShowTextMark.Value)
                    {
                        // The label shows the scale as a percentage and the level price, such as
                        // 61.80% and 12.236 for the example above, just right of C's X.
                        FormattedText formattedText = DrawLineChartHelpers.GetFormattedText((scale * 100).ToString("F2") + "%   " + priceD.ToString(formatString), _lineBrush, Theme.Fonts[FontKeys.Smallest]);
                        Point textMiddlePoint = new Point(_thirdPoint.X + 12, y - 3);
                        drawingContext.DrawText(formattedText, textMiddlePoint);
                    }
                }
                // Screen Y grows downward: a falling A-to-B move keeps the largest Y and a rising
                // one keeps the smallest; when priceDiff is zero lastY stays at C and the spine
                // has zero length.
                if (priceDiff < 0 && lastY < y)
                {
                    lastY = y;
                }
                if (priceDiff > 0 && lastY > y)
                {
                    lastY = y;
                }
            }
        }
    }
}
