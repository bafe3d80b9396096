/*
 * Draws an amplitude ruler: two horizontal lines at the y of each anchor, a dotted vertical line
 * at the anchors' mid x, an arrowhead, and a label giving the price change and percent change
 * between the two levels. Draw works in screen coordinates and converts the two anchor y values
 * back to prices through ChartFunction only to build the label. Contains repeats the same
 * horizontal extent so that hits match what was drawn. Both methods read the shared anchors
 * _firstPoint and _secondPoint, and Draw may move _secondPoint before Contains sees it.
 */
using Privotec.DrawLineTool.UI;
using Privotec.DrawLineTool.Util;
using System.Windows;
using System.Windows.Media;
using Privotec.DrawLineTool.Model;

namespace Privotec.DrawLineTool.Graphics
{
    /// <summary>
    /// 幅度尺
    /// </summary>
    public class GraphicsAmplitudeRuler : GraphicsCommon
    {
        /// <summary>
        /// Creates a ruler with both anchors at the origin.
        /// </summary>
        public GraphicsAmplitudeRuler() : this(new Point(), new Point())
        {
        }

        public override int ID { get; } = (int)ToolType.AmplitudeRuler;
        public override string Name { get; } = "幅度尺";

        /// <summary>
        /// Builds a ruler on the two anchors and copies every style setting from the shared
        /// AmplitudeRuler defaults.
        /// </summary>
        public GraphicsAmplitudeRuler(Point start, Point end) : base(start, end)
        {
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.AmplitudeRuler.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.AmplitudeRuler.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.AmplitudeRuler.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.AmplitudeRuler.DashLineType;

            // The background fill between the two levels is drawn only when BackgroundVisible is
            // set and a brush key is present.
            BackgroundBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.AmplitudeRuler.BackgroundBrushKey;
            BackgroundOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.AmplitudeRuler.BackgroundOpacity;
            BackgroundVisible = NewLinePropertyManger.NewDrawlineDefaultProperty.AmplitudeRuler.BackgroundVisible;

            // The extend flags move the ends of both horizontal lines out to the plot-area edges.
            IsExtendLeftLine = NewLinePropertyManger.NewDrawlineDefaultProperty.AmplitudeRuler.IsExtendLeftLine;
            IsExtendRightLine = NewLinePropertyManger.NewDrawlineDefaultProperty.AmplitudeRuler.IsExtendRightLine;
        }

        #region IGraphics 成员

        /// <summary>
        /// 画幅度尺
        /// </summary>
        /// <param name="drawingContext"></param>
        public override void Draw(DrawingContext drawingContext)
        {
            // With no extension the whole shape is judged from its two anchors, so it is skipped
            // when the base check reports them outside the area.
            if (!IsExtendLeftLine && !IsExtendRightLine)
            {
                if (FixedGraphicsIsOutArea(_firstPoint, _secondPoint))
                {
                    return;
                }
            }
            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            // With only left extension, the lines run from the plot's left edge to the anchors.
            // When both anchors are left of that edge, nothing is visible.
            if (IsExtendLeftLine && !IsExtendRightLine && _firstPoint.X < plotArea.Left && _secondPoint.X < plotArea.Left)
            {
                return;
            }
            // The mirror case for right-only extension, with both anchors right of the plot's
            // right edge.
            if (!IsExtendLeftLine && IsExtendRightLine && _firstPoint.X > plotArea.Right && _secondPoint.X > plotArea.Right)
            {
                return;
            }

            // A zero-size ruler is given a one-pixel offset, for example (100,50) becomes (100,50)
            // and (101,51). This writes back to _secondPoint, so the change persists beyond this
            // call.
            if (_firstPoint.X == _secondPoint.X && _firstPoint.Y == _secondPoint.Y)
            {
                _secondPoint = new Point(_firstPoint.X + 1, _firstPoint.Y + 1);
            }

            // Orders the two x values so the horizontal lines always run left to right, whichever
            // anchor the user placed first.
            double fixedLeftX = _firstPoint.X < _secondPoint.X ? _firstPoint.X : _secondPoint.X;
            double fixedRightX = _firstPoint.X < _secondPoint.X ? _secondPoint.X : _firstPoint.X;
            if (IsExtendLeftLine)
            {
                fixedLeftX = plotArea.Left;
            }
            if (IsExtendRightLine)
            {
                fixedRightX = plotArea.Right;
            }
            // The fill spans the horizontal extent between the first and second anchor y, so it
            // grows with the extend flags like the lines do.
            if (BackgroundVisible && !string.IsNullOrEmpty(BackgroundBrushKey))
            {
                Brush backgtoundBrush = Theme.SolidColorBrushes.MakeOpacityBrush(BackgroundBrushKey, BackgroundOpacity);
                // 画长方形，填充背景
                drawingContext.DrawRectangle(backgtoundBrush, null,
                    new Rect(new Point(fixedLeftX, _firstPoint.Y), new Point(fixedRightX, _secondPoint.Y)));
            }

            var left = new Point(fixedLeftX, _firstPoint.Y);
            var right = new Point(fixedRightX, _firstPoint.Y);
            DrawTwoPointLine(drawingContext, _linePen, left, right);

            // m and n sit on the first and second levels at the midpoint of the anchors'
            // unextended x values.
            Point m = new Point((_firstPoint.X + _secondPoint.X) / 2, _firstPoint.Y);
            Point n = new Point((_firstPoint.X + _secondPoint.X) / 2, _secondPoint.Y);
            DrawTwoPointLine(drawingContext, _dottedPen, m, n);

            left = new Point(fixedLeftX, _secondPoint.Y);
            right = new Point(fixedRightX, _secondPoint.Y);
            DrawTwoPointLine(drawingContext, _linePen, left, right);

            // Converts both screen y values to prices. The label reports point2 − point1 in the
            // chart's digit format, plus the percent change relative to point1. For example, 10 to
            // 12 gives a difference of 2 and (12/10 − 1) × 100 = 20.00%.
            double point1 = ChartFunction.GetYValueByMouseY(_firstPoint.Y);
            double point2 = ChartFunction.GetYValueByMouseY(_secondPoint.Y);
            string digit = ChartFunction.GetDigit();


            // Screen y grows downward, so this branch is the case where the second level is below
            // the first. The arrow at n then points down and the label goes under it.
            if (_firstPoint.Y < _secondPoint.Y)
            {
                // A filled triangle 10 px wide whose tip is 1 px above n and whose base is 11 px
                // above n.
                StreamGeometry arrowGeometry1 = new StreamGeometry();
                using (StreamGeometryContext geometryContext = arrowGeometry1.Open())
                {
                    geometryContext.BeginFigure(new Point(n.X, n.Y - 1), true /*is filled*/, true /*is closed*/);
                    geometryContext.LineTo(new Point(n.X - 5, n.Y - 11), true, false);
                    geometryContext.LineTo(new Point(n.X + 5, n.Y - 11), true, false);
                    geometryContext.LineTo(new Point(n.X, n.Y - 1), true, false);
                    geometryContext.Close();
                }
                drawingContext.DrawGeometry(_lineBrush, _linePen, arrowGeometry1);


                FormattedText amplitude = DrawLineChartHelpers.GetFormattedText((point2 - point1).ToString(digit) + "(" + ((point2 / point1 - 1) * 100).ToString("F2") + "%)", Theme.Brushes[BrushKeys.F1], Theme.Fonts[FontKeys.Smallest]);
                // Centres the label on n and places it 8 px below the second line.
                Point amplitudeTextPoint = new Point(n.X - amplitude.Width / 2, n.Y + 8);
                // A rounded rectangle in the line colour sits behind the text, padded 3 px left
                // and right, 1 px above and 3 px below.
                Rect rectText = new Rect(new Point(amplitudeTextPoint.X - 3, amplitudeTextPoint.Y - 1), new Point(amplitudeTextPoint.X + amplitude.Width + 3, amplitudeTextPoint.Y + amplitude.Height + 3));
                drawingContext.DrawRoundedRectangle(_lineBrush, null, rectText, 2, 2);
                drawingContext.DrawText(amplitude, amplitudeTextPoint);
            }
            else
            {
                // Second level above the first: the triangle is flipped so its tip is 1 px below
                // n, pointing up.
                StreamGeometry arrowGeometry1 = new StreamGeometry();
                using (StreamGeometryContext geometryContext = arrowGeometry1.Open())
                {
                    geometryContext.BeginFigure(new Point(n.X, n.Y + 1), true, true);
                    geometryContext.LineTo(new Point(n.X - 5, n.Y + 11), true, false);
                    geometryContext.LineTo(new Point(n.X + 5, n.Y + 11), true, false);
                    geometryContext.LineTo(new Point(n.X, n.Y + 1), true, false);
                    geometryContext.Close();
                }
                drawingContext.DrawGeometry(_lineBrush, _linePen, arrowGeometry1);

                FormattedText amplitude = DrawLineChartHelpers.GetFormattedText((point2 - point1).ToString(digit) + "(" + ((point2 / point1 - 1) * 100).ToString("F2") + "%)", Theme.Brushes[BrushKeys.F1], Theme.Fonts[FontKeys.Smallest]);
                // Places the label above the second line, ending 10 px above n. This branch's
                // backing rectangle has only 1 px of bottom padding.
                Point amplitudeTextPoint = new Point(n.X - amplitude.Width / 2, n.Y - amplitude.Height - 10);
                Rect rectText = new Rect(new Point(amplitudeTextPoint.X - 3, amplitudeTextPoint.Y - 1), new Point(amplitudeTextPoint.X + amplitude.Width + 3, amplitudeTextPoint.Y + amplitude.Height + 1));
                drawingContext.DrawRoundedRectangle(_lineBrush, null, rectText, 2, 2);
                drawingContext.DrawText(amplitude, amplitudeTextPoint);
            }

            // While key points are being set, labels 1 and 2 are drawn just above the first anchor
            // and just below the second.
            if (SettingKeyPoints)
            {
                DrawKeyPointIndex(drawingContext, 1, new Point(_firstPoint.X - 5, _firstPoint.Y - 20), _lineBrush);
                DrawKeyPointIndex(drawingContext, 2, new Point(_secondPoint.X - 5, _secondPoint.Y + 3), _lineBrush);
            }

            // Any ruler that gets past the early returns is marked shareable before the base class
            // finishes drawing.
            Shareable = true;
            base.Draw(drawingContext);
        }

        /// <summary>
        /// 判断图形是否包含指定的测试点point
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public override bool Contains(Point point)
        {
            // Uses the same plot area as Draw so the extended line ends agree between drawing and
            // hit testing.
            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            // Hit testing continues only when IsOutRange returns true for the point against the
            // plot area. Otherwise the ruler reports no hit.
            if (!IsOutRange(point, plotArea))
            {
                return false;
            }
            // Recomputes the horizontal extent exactly as Draw does, including the extension to
            // the plot edges.
            double fixedLeftX = _firstPoint.X < _secondPoint.X ? _firstPoint.X : _secondPoint.X;
            double fixedRightX = _firstPoint.X < _secondPoint.X ? _secondPoint.X : _firstPoint.X;
            if (IsExtendLeftLine)
            {
                fixedLeftX = plotArea.Left;
            }
            if (IsExtendRightLine)
            {
                fixedRightX = plotArea.Right;
            }
            // Tests the first horizontal line, then the second, then the dotted midline, and
            // returns on the first one that is hit.
            if (IsContainsPoint(point, new Point(fixedLeftX, _firstPoint.Y), new Point(fixedRightX, _firstPoint.Y)))
                return true;
            if (IsContainsPoint(point, new Point(fixedLeftX, _secondPoint.Y), new Point(fixedRightX, _secondPoint.Y)))
                return true;
            // The midline uses the raw anchor midpoint, which is not affected by the extend flags.
            if (IsContainsPoint(point, new Point((_firstPoint.X + _secondPoint.X) / 2, _firstPoint.Y), new Point((_firstPoint.X + _secondPoint.X) / 2, _secondPoint.Y)))
                return true;

            return false;
        }

        #endregion
    }
}
