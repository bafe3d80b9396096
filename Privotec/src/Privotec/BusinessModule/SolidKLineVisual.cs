/*
 * Renders a candlestick series where both rising and falling bodies are filled with
 * CandleParameter brushes: body_rise_brush for rising and body_fall_brush for falling. DoPlot
 * walks the points and merges neighbours that fall in the same pixel column when sticks are
 * narrower than one unit. Each point or group goes to CalculatePointToList, which computes the
 * wick line and, for wide sticks, the body corners, then stores them by direction. DoPlot then
 * strokes the wicks and fills the bodies. Its field lists and stream geometries persist between
 * calls and are reset at the start of each plot.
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
    public class SolidKLineVisual : CandleVisual
    {

        /// <summary>
        /// These are the wick segments and body corner pairs for rising and falling candles. They
        /// are only valid between CalculatePointToList filling them and DoPlot drawing them in the
        /// same call.
        /// </summary>
        List<LinePoint> list_rise_line = new List<LinePoint>();
        List<LinePoint> list_rise_rectangle = new List<LinePoint>();
        List<LinePoint> list_fall_line = new List<LinePoint>();
        List<LinePoint> list_fall_rectangle = new List<LinePoint>();
        /// <summary>
        /// These hold all rise or all fall wicks as a single geometry when IsUseDrawLine is false.
        /// </summary>
        StreamGeometry streamGeoRedLine = new StreamGeometry();
        StreamGeometry streamGeoGreenLine = new StreamGeometry();
        public override void DoPlot()
        {
            DrawingContext dc = RenderOpen();
            // Drawing is clipped to the plot rectangle, so off-area wick ends are not painted.
            dc.PushClip(new RectangleGeometry(CandleParameter.plot_area));
            // The lists are reset before the null/empty return, so an empty series renders nothing
            // stale.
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
            // This counts how many slots of stickWidth plus stickInterval fit in the plot width.
            // With width 600, stickWidth 4 and interval 1, that is 120, and the loop stops there.
            int unit_num = (int)(CandleParameter.plot_area.Width / (current_series_data.stickInterval + current_series_data.stickWidth));
            int i = 0;
            CandlePoint prePoint = null;
            int pre = -1;
            foreach (var point_data in current_series_data.points)
            {
                if (i == unit_num)
                    break;
                // At one unit or wider, each point is plotted alone. The series' last point is
                // also plotted directly instead of being merged.
                if (current_series_data.stickWidth >= 1 || current_series_data.points.Count - 1 == i)
                {
                    CalculatePointToList(i, point_data, current_series_data, CandleParameter.plot_area);
                }
                else
                {
                    // For narrow sticks, points are grouped by the integer column (int)(i *
                    // stickWidth + leftDefaultMargin). With stickWidth 0.5 and margin 10, i = 0
                    // and 1 share column 10, and i = 2 starts column 11.
                    int cur = (int)(i * current_series_data.stickWidth + current_series_data.leftDefaultMargin);
                    // A new column plots the finished group at index i. The first point is
                    // excluded because no group exists yet.
                    if (pre != cur && i != 0)
                    {
                        CalculatePointToList(i, prePoint, current_series_data, CandleParameter.plot_area);
                        prePoint = null;
                    }
                    if (prePoint == null)
                    {
                        // The group is a fresh CandlePoint copied from the column's first point,
                        // keeping that point's open.
                        prePoint = new CandlePoint(point_data.date_time, point_data.high, point_data.low, point_data.open, point_data.close);
                    }
                    // Merging keeps the highest high and lowest low, and moves close and date_time
                    // to the latest point.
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
            // The group still pending when the loop ends is plotted here.
            if (prePoint != null)
            {
                CalculatePointToList(i, prePoint, current_series_data, CandleParameter.plot_area);
                prePoint = null;
            }
            streamGeoRedLine.Clear();
            streamGeoGreenLine.Clear();
            // With IsUseDrawLine, every wick gets its own DrawLine. Otherwise each direction
            // becomes one geometry whose wick figures are unfilled and open, so only the pen
            // draws.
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
            // Bodies appear only above one unit of width, matching the condition
            // CalculatePointToList uses to record them.
            if (current_series_data.stickWidth <= 1)
            {
                dc.Close();
                return;
            }

            foreach (var item in list_rise_rectangle)
            {
                Point leftTop = item.Start;
                Point right = item.End;
                // Rising bodies here use body_rise_brush. A Rect made from two points sorts its
                // corners itself.
                dc.DrawRectangle(CandleParameter.body_rise_brush, CandleParameter.border_rise_pen, new Rect(leftTop, right));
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
        /// Returns this instance, which is itself the DrawingVisual that DoPlot renders into.
        /// </summary>
        public override DrawingVisual AsDrawingVisual()
        {
            return this;
        }

        /// <summary>
        /// Works out one candle's wick and, for sticks wider than one unit, its body, and appends
        /// them to the list matching its direction.
        /// </summary>
        private void CalculatePointToList(int i, CandlePoint point_data, CandleLineDataSet current_series_data, Rect plot_area)
        {
            Point plotAreaLeftTop = plot_area.TopLeft;
            double plotAreaHeight = plot_area.Height;
            bool bRise = (point_data.close > point_data.open);//是否是上涨
            // When open equals close, direction comes from the prior series point's close, or from
            // pre_close for the first point. The candle is rising only when its price is higher
            // than that reference.
            if (point_data.close == point_data.open && i > 0)
            {
                bRise = (current_series_data.points[i - 1].close < point_data.open);//是否是上涨
            }
            else if (point_data.close == point_data.open && i == 0)
            {
                bRise = point_data.close > current_series_data.pre_close;
            }
            Pen pen = bRise ? CandleParameter.rise_pen : CandleParameter.fall_pen;
            // Main candles use the loop index. Others map their time to an x-axis index, and the
            // candle is skipped when that index is negative.
            int index = CandleParameter.isMainCandle ? i : CandleParameter.axis_x.value_to_index(point_data.date_time);
            if (index < 0) return;
            double stickWidth = current_series_data.stickWidth;

            // For example, index 2, stickWidth 8, interval 2 and margin 5 give a left edge of 25
            // and a center of 25 + 3.5 = 28.5.
            double left_margin_pre_unit = index * (stickWidth + current_series_data.stickInterval) + current_series_data.leftDefaultMargin;

            double x_center_pos = left_margin_pre_unit + (stickWidth - 1) / 2;

            // Each price becomes a y offset of height * (1 - ratio) from the top. The ratio comes
            // from axis_y, given the first point's open and IsUsePercentage.
            double high_value_pos = plotAreaHeight * (1 - CandleParameter.axis_y.ConvertValueToRatio(point_data.high, current_series_data.points[0].open, IsUsePercentage));
            double x_high = x_center_pos;
            double low_value_pos = plotAreaHeight * (1 - CandleParameter.axis_y.ConvertValueToRatio(point_data.low, current_series_data.points[0].open, IsUsePercentage));

            Point startHigh = new Point(x_center_pos + plotAreaLeftTop.X, high_value_pos + plotAreaLeftTop.Y);
            Point endLow = new Point(x_high + plotAreaLeftTop.X, low_value_pos + plotAreaLeftTop.Y);
            // High and low share the center x. The two points returned by FixStraightLinePoints
            // are stored as the wick.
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
                if (stickWidth != 1)
                {
                    double rateOpenAndClose = double.NaN;
                    // The top of the body is the larger price: close for rising, open for falling.
                    // rateOpenAndClose is then the downward distance to the bottom edge.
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
                    // The right edge is stickWidth past the left edge. All corner coordinates go
                    // through the ChartHelpers adjusters before storing.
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
            }
            else if (IsOverTurn)
            {
                if (double.IsNaN(open_value_pos)) open_value_pos = high_value_pos;
                if (double.IsNaN(close_value_pos)) close_value_pos = low_value_pos;
            }
        }
    }
}
