/*
 * Draws a time ruler between two anchors: a vertical line at each anchor's X, a dotted horizontal
 * connector at their mid Y, an optional filled background, and a label showing the bar count and
 * elapsed time between the two X positions. Screen X values are turned into times through the
 * current data collection's X-axis handler, and the bar count comes from stick spacing. The up and
 * down extension flags stretch the vertical lines to the plot area's top or bottom edge. Contains
 * repeats Draw's culling and vertical-extent logic and tests the same three segments, so the two
 * methods must be changed together.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Privotec.DrawLineTool.Util;
using Privotec.DrawLineTool.Model;
using Privotec.DrawLineTool.UI;
using System.Text;

namespace Privotec.DrawLineTool.Graphics
{
    /// <summary>
    /// A time ruler drawing.
    /// </summary>
    public class GraphicsTimeRuler : GraphicsCommon
    {
        public GraphicsTimeRuler() : this(new Point(), new Point())
        {
        }
        /// <summary>
        /// ID
        /// </summary>
        public override int ID
        {
            get;
        } = (int)ToolType.TimeRuler;

        public override string Name
        {
            get;
        } = "时间尺";
        /// <summary>
        /// Initializes a new instance of GraphicsTimeRuler 
        /// with the specified starting and ending points.
        /// </summary>
        public GraphicsTimeRuler(Point start, Point end)
            : base(start, end)
        {
            // Each style field is copied from the time-ruler defaults at construction; later
            // default changes do not affect existing rulers.
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.TimeRuler.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.TimeRuler.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.TimeRuler.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.TimeRuler.DashLineType;
            BackgroundBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.TimeRuler.BackgroundBrushKey;
            BackgroundOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.TimeRuler.BackgroundOpacity;
            BackgroundVisible = NewLinePropertyManger.NewDrawlineDefaultProperty.TimeRuler.BackgroundVisible;
            IsExtendUpLine = NewLinePropertyManger.NewDrawlineDefaultProperty.TimeRuler.IsExtendUpLine;
            IsExtendDownLine = NewLinePropertyManger.NewDrawlineDefaultProperty.TimeRuler.IsExtendDownLine;
        }

        /// <summary>
        /// 画图方法
        /// </summary>
        /// <param name="drawingContext"></param>
        public override void Draw(DrawingContext drawingContext)
        {

            // With no extension, visibility is left to the base check on the two anchors alone.
            if (!IsExtendUpLine && !IsExtendDownLine && FixedGraphicsIsOutArea(_firstPoint, _secondPoint))
            {
                return;
            }
            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            // With only the upward extension, the ruler is hidden only when both anchors are above
            // the plot top, because the lines would then extend further upward out of view.
            if (IsExtendUpLine && !IsExtendDownLine && _firstPoint.Y < plotArea.Top && _secondPoint.Y < plotArea.Top)
            {
                return;
            }
            // Mirror case: with only the downward extension, the ruler is hidden only when both
            // anchors are below the plot bottom.
            if (!IsExtendUpLine && IsExtendDownLine && _firstPoint.Y > plotArea.Bottom && _secondPoint.Y > plotArea.Bottom)
            {
                return;
            }
            // Sorts the two Y values so yTop is the smaller screen Y, whichever anchor was placed
            // first.
            double yTop = _firstPoint.Y;
            double yBottom = _secondPoint.Y;
            if (_firstPoint.Y > _secondPoint.Y)
            {
                yTop = _secondPoint.Y;
                yBottom = _firstPoint.Y;
            }
            // An extension replaces the anchor's Y with the plot edge, so the vertical lines span
            // to that edge.
            if (IsExtendUpLine)
            {
                yTop = plotArea.Top;
            }

            if (IsExtendDownLine)
            {
                yBottom = plotArea.Bottom;
            }

            // The fill is drawn first so the lines and label paint over it; Rect built from two
            // points normalises the corners, so anchor order does not matter.
            if (BackgroundVisible && !string.IsNullOrEmpty(BackgroundBrushKey))
            {
                Brush areaBrush = Theme.SolidColorBrushes.MakeOpacityBrush(BackgroundBrushKey, BackgroundOpacity);
                drawingContext.DrawRectangle(areaBrush, null,
                   new Rect(new Point(_firstPoint.X, yTop), new Point(_secondPoint.X, yBottom)));
            }

            Point point = new Point(_firstPoint.X, yTop);
            Point point2 = new Point(_firstPoint.X, yBottom);
            DrawTwoPointLine(drawingContext, _linePen, point, point2);

            // The dotted connector sits halfway between the two anchors' original Y values, not
            // the extended extents.
            Point point3 = new Point(_firstPoint.X, ((_firstPoint.Y + _secondPoint.Y) / 2));
            Point point4 = new Point(_secondPoint.X, ((_firstPoint.Y + _secondPoint.Y) / 2));
            DrawTwoPointLine(drawingContext, _dottedPen, point3, point4);

            point = new Point(_secondPoint.X, yTop);
            point2 = new Point(_secondPoint.X, yBottom);
            DrawTwoPointLine(drawingContext, _linePen, point, point2);
            // Orders the X values so time1 belongs to the smaller X and the two times are read
            // left to right.
            double leftX = _firstPoint.X;
            double rightX = _secondPoint.X;
            if (_secondPoint.X < _firstPoint.X)
            {
                leftX = _secondPoint.X;
                rightX = _firstPoint.X;
            }
            DateTime time1 = ChartFunction.DataProvider.CurDataCollection.XAxisDataHandler.GetDatetimeByMouseX(leftX);
            DateTime time2 = ChartFunction.DataProvider.CurDataCollection.XAxisDataHandler.GetDatetimeByMouseX(rightX);
            // Days, Hours, Minutes and Seconds are the components of the span, not totals; a span
            // of 1 day 2 hours 30 minutes gives 1, 2, 30 and 0.
            var timeSpan = time2 - time1;
            int day = timeSpan.Days;
            int hour = timeSpan.Hours;
            int minute = timeSpan.Minutes;
            int second = timeSpan.Seconds;

            StringBuilder sb = new StringBuilder();
            if (ChartFunction.IsCandle())
            {
                // Counts bars by spacing: a range of 100 with interval 2 and width 8 gives a
                // spacing of 10, so (int)(10 + 0.5) + 1 = 11 bars, both end bars included.
                double range = Math.Abs(rightX - leftX);
                double waveDis = ChartFunction.GetStickInterval() + ChartFunction.GetStickWidth();
                int count = (int)(range / waveDis + 0.5) + 1;
                sb.Append(count.ToString() + "根K线");

                // A year of 1, the year of DateTime.MinValue, clears all time parts, so the label
                // shows only the bar count.
                if (time1.Year > 1 && time2.Year > 1)
                {
                    var period = ChartFunction.GetPeriod();
                    // For periods longer than a day other than the one keyed "DAY", the time parts
                    // are cleared and only the bar count is shown.
                    if (period.IsOverDay && period.Key != "DAY")
                    {
                        day = 0;
                        hour = 0;
                        minute = 0;
                        second = 0;
                    }
                    else
                    {
                        sb.Append('，');
                        // The period key's first letter picks which unit gets one extra period;
                        // for a key such as "m5" the text after the first character is parsed to 5
                        // and added to the minutes. Keys whose suffix does not parse add nothing.
                        switch (period.Key[0].ToString().ToLower())
                        {
                            case "s":
                                {
                                    if (int.TryParse(period.Key.Remove(0, 1), out int s))
                                    {
                                        second += s;
                                    }
                                }
                                break;
                            case "m":
                                {
                                    if (int.TryParse(period.Key.Remove(0, 1), out int sm))
                                    {
                                        minute += sm;
                                    }
                                }
                                break;
                            // A day-type key adds one whole day; keys starting with any other
                            // letter add nothing.
                            case "d":
                                day++;
                                break;
                        }
                    }
                }
                else
                {
                    day = 0;
                    hour = 0;
                    minute = 0;
                    second = 0;
                }
            }
            else
            {
                // Without candles no bar count is appended, and one minute is added to the span.
                minute++;
            }

            // Zero parts are left out, so a label can contain only the bar count.
            if (day > 0)
            {
                sb.Append(day.ToString() + "天");
            }
            if (hour > 0)
            {
                sb.Append(hour.ToString() + "小时");
            }
            if (minute > 0)
            {
                sb.Append(minute.ToString() + "分");
            }
            if (second > 0)
            {
                sb.Append(second.ToString() + "秒");
            }

            FormattedText formattedText = DrawLineChartHelpers.GetFormattedText(sb.ToString(), Theme.Brushes[BrushKeys.F1], Theme.Fonts[FontKeys.Smallest]);
            // The label starts under the lower anchor, the larger screen Y.
            double y = _firstPoint.Y < _secondPoint.Y ? _secondPoint.Y : _firstPoint.Y;
            double bY = plotArea.Bottom;
            double tY = plotArea.Top;
            // Keeps the label inside the plot: if it would pass the bottom edge it moves to 10
            // above the bottom less the text height, and if it is above the top it moves to 3
            // below the top.
            if (y + formattedText.Height + 7 > bY)
            {
                y = bY - formattedText.Height - 10;
            }
            if (y + 3 < tY)
            {
                y = tY + 3;
            }
            // Centres the text between the two anchors' X positions; the drawn text sits 5 below
            // the clamped y.
            Point textMiddlePoint = new Point((_firstPoint.X + _secondPoint.X) / 2 - formattedText.Width / 2, y + 5);
            // The backing box pads the text by 3 on each side, 1 above and 2 below, and is filled
            // with the line brush.
            Rect rect = new Rect(new Point(textMiddlePoint.X - 3, textMiddlePoint.Y - 1), new Point(textMiddlePoint.X + formattedText.Width + 3, textMiddlePoint.Y + formattedText.Height + 2));
            drawingContext.DrawRoundedRectangle(_lineBrush, null, rect, 2, 2);
            drawingContext.DrawText(formattedText, textMiddlePoint);

            if (SettingKeyPoints)
            {
                // The key-point index labels are placed 5 left of and 6 below each anchor.
                DrawKeyPointIndex(drawingContext, 1, new Point(_firstPoint.X - 5, _firstPoint.Y + 6), _lineBrush);
                DrawKeyPointIndex(drawingContext, 2, new Point(_secondPoint.X - 5, _secondPoint.Y + 6), _lineBrush);
            }
            // Shareable is set whenever drawing gets past the culling checks above.
            Shareable = true;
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
            if (!IsExtendUpLine && !IsExtendDownLine && FixedGraphicsIsOutArea(_firstPoint, _secondPoint))
            {
                return false;
            }
            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            if (IsExtendUpLine && !IsExtendDownLine && _firstPoint.Y < plotArea.Top && _secondPoint.Y < plotArea.Top)
            {
                return false;
            }
            if (!IsExtendUpLine && IsExtendDownLine && _firstPoint.Y > plotArea.Bottom && _secondPoint.Y > plotArea.Bottom)
            {
                return false;
            }
            double yTop = _firstPoint.Y;
            double yBottom = _secondPoint.Y;
            if (_firstPoint.Y > _secondPoint.Y)
            {
                yTop = _secondPoint.Y;
                yBottom = _firstPoint.Y;
            }
            if (IsExtendUpLine)
            {
                yTop = plotArea.Top;
            }

            if (IsExtendDownLine)
            {
                yBottom = plotArea.Bottom;
            }

            // Hit-tests the two vertical lines over their full extended extent, then the
            // mid-height connector; the label and background are not part of the hit area.
            if (IsContainsPoint(point, new Point(_firstPoint.X, yTop), new Point(_firstPoint.X, yBottom)))
            {
                return true;
            }
            if (IsContainsPoint(point, new Point(_secondPoint.X, yTop), new Point(_secondPoint.X, yBottom)))
            {
                return true;
            }
            if (IsContainsPoint(point, new Point(_firstPoint.X, (_firstPoint.Y + _secondPoint.Y) / 2), new Point(_secondPoint.X, (_firstPoint.Y + _secondPoint.Y) / 2)))
            {
                return true;
            }
            return false;
        }
    }
}
