/*
 * Draws a candlestick series into this DrawingVisual. DoPlot scans the series points from left to
 * right and hands each point, or each merged group of points, to CalculatePointToList. That method
 * converts the point to screen coordinates and sorts its wick and body into rise or fall lists.
 * DoPlot then draws the wicks, and draws the bodies only when sticks are wider than one unit. The
 * lists and geometries are fields reused on every call, so DoPlot clears them first. Rising bodies
 * are filled with the theme brush under BrushKeys.F1, and falling bodies with body_fall_brush.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Privotec.UI;
using Privotec.Util;
using Privotec.Interface;
using Privotec.Interface.DataProvider;
using Privotec.Interface.Axis;
namespace Privotec.BusinessModule
{
    public class NormalKLineVisual : CandleVisual
    {
        /// <summary>
        /// Each entry is a wick (high to low) or a pair of body corners, split by direction.
        /// CalculatePointToList fills these lists, and the same DoPlot call draws them.
        /// </summary>
        List<LinePoint> list_rise_line = new List<LinePoint>();
        List<LinePoint> list_rise_rectangle = new List<LinePoint>();
        List<LinePoint> list_fall_line = new List<LinePoint>();
        List<LinePoint> list_fall_rectangle = new List<LinePoint>();
        /// <summary>
        /// These geometries are used only when IsUseDrawLine is false. They are cleared and rebuilt
        /// on every plot.
        /// </summary>
        StreamGeometry streamGeoRedLine = new StreamGeometry();
        StreamGeometry streamGeoGreenLine = new StreamGeometry();
        /// <summary>
        /// Every exit path, including the early returns, closes the context that RenderOpen opened.
        /// </summary>
        public override void DoPlot()
        {
            DrawingContext dc = RenderOpen();
            // The clip cuts off anything that spills past the plot area, such as wicks above or
            // below it.
            dc.PushClip(new RectangleGeometry(CandleParameter.plot_area));
            // The lists are cleared before the empty check, so an empty series leaves no candles
            // from an earlier plot.
            list_rise_line.Clear();
            list_rise_rectangle.Clear();
            list_fall_line.Clear();
            list_fall_rectangle.Clear();
            if (CandleParameter.series_data == null || CandleParameter.series_data.is_empty)
            {
                dc.Close();
                return;
            }
            var current_series_data = CandleParameter.series_data;
            // This is the number of stick slots that fit across the plot width. For example, width
            // 800, interval 2 and stickWidth 6 give 800 / 8 = 100, and later points are skipped.
            int unit_num = (int)(CandleParameter.plot_area.Width / (current_series_data.stickInterval + current_series_data.stickWidth));
            int i = 0;
            CandlePoint prePoint = null;
            int pre = -1;
            foreach (var point_data in current_series_data.points)
            {
                if (i == unit_num)
                    break;
                // Sticks at least one unit wide are plotted one per point. The last point also
                // goes straight through.
                if (current_series_data.stickWidth >= 1 || current_series_data.points.Count - 1 == i)
                {
                    CalculatePointToList(i, point_data, current_series_data, CandleParameter.plot_area);
                }
                else
                {
                    // For sticks narrower than one unit, cur is the integer column a point falls
                    // in, and points that share a column are merged. For example, stickWidth 0.4
                    // and margin 0 put i = 0, 1, 2 in column 0 and i = 3 in column 1.
                    int cur = (int)(i * current_series_data.stickWidth + current_series_data.leftDefaultMargin);
                    // When the column changes, the pending group is plotted at the current i and a
                    // new group starts. The i != 0 check skips the first point, when nothing is
                    // pending yet.
                    if (pre != cur && i != 0)
                    {
                        CalculatePointToList(i, prePoint, current_series_data, CandleParameter.plot_area);
                        prePoint = null;
                    }
                    if (prePoint == null)
                    {
                        // The group takes its open from its first point. Working on a copy means
                        // merging never alters the series points.
                        prePoint = new CandlePoint(point_data.date_time, point_data.high, point_data.low, point_data.open, point_data.close);
                    }
                    // In the same column, the group widens its high/low range and takes the newest
                    // close and time.
                    if (pre == cur)
                    {
                        if (point_data.high > prePoint.high)
                        {
                            prePoint.high = point_data.high;
                        }
                        if (point_data.low < prePoint.low)
                        {
                            prePoint.low = point_data.low;
                        }
                        prePoint.close = point_data.close;
                        prePoint.date_time = point_data.date_time;
                    }
                    pre = cur;
                }
                ++i;
            }
            // This flushes the final group, which the loop plots only when a new column begins.
            if (prePoint != null)
            {
                CalculatePointToList(i, prePoint, current_series_data, CandleParameter.plot_area);
                prePoint = null;
            }
            streamGeoRedLine.Clear();
            streamGeoGreenLine.Clear();
            // Wicks are drawn either with one DrawLine each, or as one geometry per direction. In
            // the geometry, each wick is its own open, unfilled figure, so only the pen stroke
            // shows.
            if (IsUseDrawLine)
            {
                foreach (var line in list_rise_line)
                {
                    dc.DrawLine(CandleParameter.line_rise_pen, line.Start, line.End);
                }
                foreach (var line in list_fall_line)
                {
                    dc.DrawLine(CandleParameter.line_fall_pen, line.Start, line.End);
                }
            }
            else
            {
                using (var context = streamGeoRedLine.Open())
                {
                    foreach (var line in list_rise_line)
                    {
                        context.BeginFigure(line.Start, false, false);
                        context.LineTo(line.End, true, false);
                    }
                    context.Close();
                }
                dc.DrawGeometry(Theme.Brushes[BrushKeys.F1], CandleParameter.line_rise_pen, streamGeoRedLine);
                using (var context = streamGeoGreenLine.Open())
                {
                    foreach (var line in list_fall_line)
                    {
                        context.BeginFigure(line.Start, false, false);
                        context.LineTo(line.End, true, false);
                    }
                    context.Close();
                }
                dc.DrawGeometry(CandleParameter.body_fall_brush, CandleParameter.line_fall_pen, streamGeoGreenLine);
            }
            // At one unit or narrower, only wicks are drawn, and CalculatePointToList records no
            // bodies then.
            if (current_series_data.stickWidth <= 1)
            {
                dc.Close();
                return;
            }

            foreach (var item in list_rise_rectangle)
            {
                Point leftTop = item.Start;
                Point right = item.End;
                // A Rect built from two points normalizes the corners, so the order of Start and
                // End does not matter.
                dc.DrawRectangle(Theme.Brushes[BrushKeys.F1], CandleParameter.border_rise_pen, new Rect(leftTop, right));
            }
            foreach (var item in list_fall_rectangle)
            {
                Point leftTop = item.Start;
                Point right = item.End;
                dc.DrawRectangle(CandleParameter.body_fall_brush, CandleParameter.border_fall_pen, new Rect(leftTop, right));
            }
            dc.Close();
        }

        /// <summary>
        /// CandleVisual is the DrawingVisual that DoPlot renders into, so the instance itself is
        /// returned.
        /// </summary>
        public override DrawingVisual AsDrawingVisual()
        {
            return this;
        }

        /// <summary>
        /// Converts one candle to screen coordinates and appends its wick to the rise or fall list.
        /// When stickWidth &gt; 1, it also appends the body.
        /// </summary>
        private void CalculatePointToList(int i, CandlePoint point_data, CandleLineDataSet current_series_data, Rect plot_area)
        {
            Point plotAreaLeftTop = plot_area.TopLeft;
            double plotAreaHeight = plot_area.Height;
            bool bRise = (point_data.close > point_data.open);//是否是上涨
            // A flat candle (close equal to open) counts as rising only if its price is above a
            // reference. The reference is the previous series point's close, or pre_close at i =
            // 0.
            if (point_data.close == point_data.open && i > 0)
            {
                bRise = (current_series_data.points[i - 1].close < point_data.open);//是否是上涨
            }
            else if (point_data.close == point_data.open && i == 0)
            {
                bRise = point_data.close > current_series_data.pre_close;
            }
            // Main candles are placed by loop index, while others look up their x-axis slot by
            // time. A negative index drops the candle.
            int index = CandleParameter.isMainCandle ? i : CandleParameter.axis_x.value_to_index(point_data.date_time);
            if (index < 0) return;
            double stickWidth = current_series_data.stickWidth;

            // For example, index 3, stickWidth 6, interval 2 and margin 4 give a left edge of 28
            // and a wick center of 28 + 2.5 = 30.5.
            double left_margin_pre_unit = index * (stickWidth + current_series_data.stickInterval) + current_series_data.leftDefaultMargin;

            double x_center_pos = left_margin_pre_unit + (stickWidth - 1) / 2;

            // Screen y grows downward, so 1 - ratio puts larger ratios nearer the top edge.
            double high_value_pos = plotAreaHeight * (1 - CandleParameter.axis_y.ConvertValueToRatio(point_data.high, current_series_data.points[0].open, IsUsePercentage));
            double x_high = x_center_pos;
            double low_value_pos = plotAreaHeight * (1 - CandleParameter.axis_y.ConvertValueToRatio(point_data.low, current_series_data.points[0].open, IsUsePercentage));

            Point startHigh = new Point(x_center_pos + plotAreaLeftTop.X, high_value_pos + plotAreaLeftTop.Y);
            Point endLow = new Point(x_high + plotAreaLeftTop.X, low_value_pos + plotAreaLeftTop.Y);
            // Both wick ends share one x. The pair passes through FixStraightLinePoints for a
            // one-unit line before it is stored.
            var points = ChartHelpers.FixStraightLinePoints(startHigh, endLow, 1);
            var point1 = points[0];
            var point2 = points[1];
            if (bRise)
                list_rise_line.Add(new LinePoint { Start = point1, End = point2 });
            else
                list_fall_line.Add(new LinePoint { Start = point1, End = point2 });

            double open_value_pos = double.NaN;
            double close_value_pos = double.NaN;
            if (stickWidth > 1)
            {
                double rateOpenAndClose = double.NaN;
                // The upper edge of the body is the higher price: close when rising, open when
                // falling. rateOpenAndClose is the body's height in screen units.
                if (bRise)
                {
                    open_value_pos = plotAreaHeight * (1 - CandleParameter.axis_y.ConvertValueToRatio(point_data.close, current_series_data.points[0].open, IsUsePercentage));
                    close_value_pos = plotAreaHeight * (1 - CandleParameter.axis_y.ConvertValueToRatio(point_data.open, current_series_data.points[0].open, IsUsePercentage));
                    rateOpenAndClose = close_value_pos - open_value_pos;
                }
                else
                {
                    open_value_pos = plotAreaHeight * (1 - CandleParameter.axis_y.ConvertValueToRatio(point_data.open, current_series_data.points[0].open, IsUsePercentage));
                    close_value_pos = plotAreaHeight * (1 - CandleParameter.axis_y.ConvertValueToRatio(point_data.close, current_series_data.points[0].open, IsUsePercentage));
                    rateOpenAndClose = close_value_pos - open_value_pos;
                }
                // The body spans from the slot's left edge to stickWidth further right. The
                // corners are then adjusted by the ChartHelpers helpers, with the right edge's x
                // using the x variant.
                Point openPoint = new Point(left_margin_pre_unit + plotAreaLeftTop.X, open_value_pos + plotAreaLeftTop.Y);
                Point closePoint = new Point(left_margin_pre_unit + plotAreaLeftTop.X + stickWidth, open_value_pos + rateOpenAndClose + plotAreaLeftTop.Y);
                openPoint.X = ChartHelpers.fix_delta_value(openPoint.X);
                openPoint.Y = ChartHelpers.fix_delta_value(openPoint.Y);
                closePoint.X = ChartHelpers.fix_delta_x_value(closePoint.X);
                closePoint.Y = ChartHelpers.fix_delta_value(closePoint.Y);
                if (bRise)
                {
                    list_rise_rectangle.Add(new LinePoint { Start = openPoint, End = closePoint });
                }
                else
                {
                    list_fall_rectangle.Add(new LinePoint { Start = openPoint, End = closePoint });
                }
            }
            else if (IsOverTurn)
            {
                if (double.IsNaN(open_value_pos)) open_value_pos = high_value_pos;
                if (double.IsNaN(close_value_pos)) close_value_pos = low_value_pos;
            }
        }
    }
}
