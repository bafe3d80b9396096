/*
 * Draws averaged candles. Each bar's close is the mean of its open, high, low and close. Its open
 * is the midpoint of the previous averaged bar's open and close. DoPlot walks the series, merging
 * bars that share a pixel column, and calls CalculatePointToList in bar order. That method carries
 * the previous averaged open and close in fields, picks the rise or fall color, and stores wick
 * segments and body rectangles in per-color lists. DoPlot then strokes the wicks and fills the
 * bodies with the rise or fall pens and brushes from the parameters.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Privotec.Interface;
using Privotec.Interface.Axis;
using Privotec.Interface.DataProvider;
using Privotec.UI;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// 平均K线(可以将原有K线图转成红绿线图,使用内置的画笔)
    /// </summary>
    public class AverageKLineVisual : CandleVisual
    {
        /// <summary>
        /// Wick segments, top to bottom, for bars judged rising; the fall lists below hold the same
        /// for falling bars.
        /// </summary>
        List<LinePoint> list_rise_line = new List<LinePoint>();
        /// <summary>
        /// Body rectangles stored as two opposite corners; filled only when sticks are wider than
        /// one pixel.
        /// </summary>
        List<LinePoint> list_rise_rectangle = new List<LinePoint>();

        List<LinePoint> list_fall_line = new List<LinePoint>();
        List<LinePoint> list_fall_rectangle = new List<LinePoint>();

        StreamGeometry streamGeoRedLine = new StreamGeometry();
        StreamGeometry streamGeoGreenLine = new StreamGeometry();

        /// <summary>
        /// Averaged open and close of the previously computed bar. The next bar's open depends on
        /// them, so bars must be processed in series order.
        /// </summary>
        double _previewOpenPrice = 0;
        double _previewClosePrice = 0;
        public override void DoPlot()
        {
            DrawingContext drawCtx = RenderOpen();
            drawCtx.PushClip(new RectangleGeometry(this.CandleParameter.plot_area));
            list_rise_line.Clear();
            list_rise_rectangle.Clear();
            list_fall_line.Clear();
            list_fall_rectangle.Clear();

            if (this.CandleParameter.series_data == null || this.CandleParameter.series_data.is_empty)
            {
                drawCtx.Close();
                return;
            }
            CandleLineDataSet _curr_series_data = this.CandleParameter.series_data;
            // Slots that fit across the plot; if this is 0 the loop breaks at the first bar and
            // nothing is drawn.
            int points_count = (int)(this.CandleParameter.plot_area.Width / (_curr_series_data.stickInterval + _curr_series_data.stickWidth));

            #region 画线图(计算)

            int pointCount = 0;
            CandlePoint curPoint = null;
            int oldTempX = -1;
            // Seeds the chain with the first open, although the first bar uses its own open
            // directly.
            _previewOpenPrice = _previewClosePrice = _curr_series_data.points[0].open;
            foreach (CandlePoint item in _curr_series_data.points)
            {
                if (pointCount == points_count)
                {
                    break;
                }

                // Wide sticks get one averaged bar per item. The last item also takes this path,
                // so a pending merged bar is emitted first.
                if (_curr_series_data.stickWidth >= 1 || _curr_series_data.points.Count - 1 == pointCount)
                {
                    if (curPoint != null)
                    {
                        CalculatePointToList(pointCount, curPoint, _curr_series_data, this.CandleParameter.plot_area);
                        curPoint = null;
                    }
                    CalculatePointToList(pointCount, item, _curr_series_data, this.CandleParameter.plot_area);
                }
                else
                {
                    // Pixel column for sub-pixel sticks; e.g. width 0.5 and margin 0 put bars 0
                    // and 1 in column 0 and bars 2 and 3 in column 1.
                    int tempX = (int)(pointCount * _curr_series_data.stickWidth + _curr_series_data.leftDefaultMargin);
                    // When the column changes, the merged bar of the previous column is emitted
                    // with the current index.
                    if (oldTempX != tempX && pointCount != 0)
                    {
                        CalculatePointToList(pointCount, curPoint, _curr_series_data, this.CandleParameter.plot_area);
                        curPoint = null;
                    }
                    if (curPoint == null)
                    {
                        curPoint = new CandlePoint(item.date_time, item.high, item.low, item.open, item.close);
                    }
                    // Later bars in the same column widen the merged high and low and take the
                    // latest close and time; the first open is kept.
                    if (oldTempX == tempX)
                    {
                        if (item.high > curPoint.high)
                        {
                            curPoint.high = item.high;
                        }
                        if (item.low < curPoint.low)
                        {
                            curPoint.low = item.low;
                        }
                        curPoint.close = item.close;
                        curPoint.date_time = item.date_time;
                    }
                    oldTempX = tempX;
                }
                pointCount++;
            }
            #endregion
            #region 画折线图
            this.streamGeoRedLine.Clear();
            this.streamGeoGreenLine.Clear();
            // Either draws each wick as its own line, or batches the wicks of each color into one
            // geometry and draws it once per color.
            if (this.IsUseDrawLine)
            {
                foreach (var item in list_rise_line)//红盘
                {
                    drawCtx.DrawLine(CandleParameter.line_rise_pen, item.Start, item.End);
                }
                foreach (var item in list_fall_line)//绿盘
                {
                    drawCtx.DrawLine(CandleParameter.line_fall_pen, item.Start, item.End);
                }
            }
            else
            {
                using (StreamGeometryContext context = this.streamGeoRedLine.Open())
                {
                    foreach (var item in list_rise_line)//红盘
                    {
                        // Each wick is a separate unfilled, open figure, so only the pen is
                        // visible and the brush has no effect.
                        context.BeginFigure(item.Start, false, false);
                        context.LineTo(item.End, true, false);
                    }
                    context.Close();
                }
                drawCtx.DrawGeometry((System.Windows.Media.Brush)Theme.Brushes[BrushKeys.F1], CandleParameter.line_rise_pen, this.streamGeoRedLine);
                using (StreamGeometryContext context = this.streamGeoGreenLine.Open())
                {
                    foreach (var item in list_fall_line)//绿盘
                    {
                        context.BeginFigure(item.Start, false, false);
                        context.LineTo(item.End, true, false);
                    }
                    context.Close();
                }
                drawCtx.DrawGeometry(CandleParameter.body_fall_brush, CandleParameter.line_fall_pen, this.streamGeoGreenLine);
            }
            #endregion
            #region 平均K线

            // One-pixel sticks have no bodies, because rectangles are only built when the stick
            // width is above 1.
            if (_curr_series_data.stickWidth == 1)
            {
                drawCtx.Close();
                return;
            }
            // Bodies are drawn after the wicks, so they cover the part of each wick inside the
            // body.
            foreach (var item in list_rise_rectangle)//红盘版块
            {
                Point leftTop = item.Start;
                Point leftBottom = item.End;
                drawCtx.DrawRectangle(CandleParameter.body_rise_brush, CandleParameter.border_rise_pen, new Rect(leftTop, leftBottom));
            }
            foreach (var item in list_fall_rectangle)//绿盘版块
            {
                Point leftTop = item.Start;
                Point leftBottom = item.End;
                drawCtx.DrawRectangle(CandleParameter.body_fall_brush, CandleParameter.border_fall_pen, new Rect(leftTop, leftBottom));
            }
            #endregion
            drawCtx.Close();
        }
        public override DrawingVisual AsDrawingVisual()
        {
            return (this);
        }
        /// <summary>
        /// Computes one averaged bar and appends its wick and, for wide sticks, its body to the
        /// rise or fall lists.
        /// </summary>
        private void CalculatePointToList(int i, Privotec.Interface.DataProvider.CandlePoint point_data, Privotec.Interface.DataProvider.CandleLineDataSet current_series_data, System.Windows.Rect plot_area)
        {
            Point origin_point = plot_area.TopLeft;
            double plot_area_height = plot_area.Height;


            double open;
            double close = (point_data.open + point_data.close + point_data.high + point_data.low) / 4;//计算当前收盘价
            // Rounds to the instrument's decimal places so that a change of even the smallest
            // price step moves the average.
            close = Math.Round(close, (int)CandleParameter.MinMaxDecimal); //根据计算浮点数的情况，保留波动到最小的小数位，避免精度随时问题=>只要最低点波动(升或跌)，平均线都会发生变化
            if (i == 0)//第一根平均K线的开盘价等于第一个开盘价
            {
                open = point_data.open;
            }
            else//平均K线的开盘价等于上一根的开收盘价的中点
            {
                open = (_previewOpenPrice + _previewClosePrice) / 2;
            }
            // The carried open is stored before rounding, so the rounding below affects only how
            // this bar is drawn.
            _previewOpenPrice = open;
            _previewClosePrice = close;
            open = Math.Round(open, (int)CandleParameter.MinMaxDecimal);

            //标记红绿盘
            bool isRiseCandleBar = close > open;
            // A flat averaged bar compares the previous raw bar's rounded four-price average with
            // this open. For example, open 10.00 with a previous average of 9.98 is drawn as
            // rising.
            if (close == open && i > 0)//收盘价等于开盘价时，后一根柱子计算与昨日开盘价的位置关系，确定画哪个颜色的柱子=>这是国内软件的设定
            {
                double closeOfPreDay = Math.Round((current_series_data.points[i - 1].open + current_series_data.points[i - 1].close + current_series_data.points[i - 1].high + current_series_data.points[i - 1].low) / 4, (int)CandleParameter.MinMaxDecimal);
                isRiseCandleBar = closeOfPreDay < open;
            }
            else if (point_data.close == point_data.open && i == 0) //收盘价等于开盘价时，第一根柱子计算与前一天收盘价的位置关系，确定写那个颜色的柱子
            {
                isRiseCandleBar = point_data.close > current_series_data.pre_close;
            }

            // Bars whose date is not on the x axis are skipped, but the open and close above have
            // already been carried forward to the next bar.
            int index = this.CandleParameter.isMainCandle ? i : ((Privotec.Interface.DiscreteAxis<DateTime>)this.CandleParameter.axis_x).value_to_index(point_data.date_time);
            if (index < 0) return;

            double high;
            double low;
            // The wick range is widened to include the body. For example, a rising bar with high
            // 10.2 and averaged close 10.3 gets a wick top of 10.3.
            if (isRiseCandleBar)//红盘的最高价和最低价
            {
                if (point_data.high < close)
                {
                    high = close;
                }
                else
                {
                    high = point_data.high;
                }
                if (point_data.low > open)
                {
                    low = open;
                }
                else
                {
                    low = point_data.low;
                }
            }
            else//绿盘的最高价和最低价
            {
                if (point_data.high < open)
                {
                    high = open;
                }
                else
                {
                    high = point_data.high;
                }
                if (point_data.low > close)
                {
                    low = close;
                }
                else
                {
                    low = point_data.low;
                }
            }

            double stickwidth = current_series_data.stickWidth;
            // Left edge of the slot; the wick sits at the slot center (width - 1) / 2 pixels
            // further right.
            double x_candle = index * (stickwidth + current_series_data.stickInterval) + current_series_data.leftDefaultMargin;
            double x_candle_center = x_candle + (stickwidth - 1) / 2;

            // The base for the axis ratio here is the midpoint of the first bar's open and close.
            double high_y_wick = plot_area_height * (1 - ((ContinousAxis<double>)this.CandleParameter.axis_y).ConvertValueToRatio(high, (current_series_data.points[0].open + current_series_data.points[0].close) / 2, this.IsUsePercentage));
            double xWick = x_candle_center;
            double low_y_wick = plot_area_height * (1 - ((ContinousAxis<double>)this.CandleParameter.axis_y).ConvertValueToRatio(low, (current_series_data.points[0].open + current_series_data.points[0].close) / 2, this.IsUsePercentage));

            Point startPoint = new Point(x_candle_center + origin_point.X, high_y_wick + origin_point.Y);
            Point endPoint = new Point(xWick + origin_point.X, low_y_wick + origin_point.Y);
            // The wick end points are passed through a shared helper before they are stored.
            Point[] pointCollect = ChartHelpers.FixStraightLinePoints(startPoint, endPoint, 1);
            startPoint = pointCollect[0];
            endPoint = pointCollect[1];
            if (isRiseCandleBar)
            {
                list_rise_line.Add(new LinePoint { Start = startPoint, End = endPoint });
            }
            else
            {
                list_fall_line.Add(new LinePoint { Start = startPoint, End = endPoint });
            }
            double high_y = double.NaN;//版块上坐标
            double low_y = double.NaN;//版块下坐标
            // Bodies are built only for sticks wider than one pixel. The body top is the higher of
            // the averaged open and close on screen.
            if (stickwidth > 1)
            {

                double height = double.NaN;
                if (isRiseCandleBar)
                {
                    //红盘版块的绘画
                    high_y = plot_area_height * (1 - ((ContinousAxis<double>)this.CandleParameter.axis_y).ConvertValueToRatio(close, (current_series_data.points[0].open + current_series_data.points[0].close) / 2, this.IsUsePercentage));
                    low_y = plot_area_height * (1 - ((ContinousAxis<double>)this.CandleParameter.axis_y).ConvertValueToRatio(open, (current_series_data.points[0].open + current_series_data.points[0].close) / 2, this.IsUsePercentage));
                    height = low_y - high_y;
                }
                else
                {
                    //绿盘版块的绘画
                    high_y = plot_area_height * (1 - ((ContinousAxis<double>)this.CandleParameter.axis_y).ConvertValueToRatio(open, (current_series_data.points[0].open + current_series_data.points[0].close) / 2, this.IsUsePercentage));
                    low_y = plot_area_height * (1 - ((ContinousAxis<double>)this.CandleParameter.axis_y).ConvertValueToRatio(close, (current_series_data.points[0].open + current_series_data.points[0].close) / 2, this.IsUsePercentage));
                    height = low_y - high_y;
                }
                Point fillStartPoint = new Point(x_candle + origin_point.X, high_y + origin_point.Y);
                Point fillEndPoint = new Point(x_candle + origin_point.X + stickwidth, high_y + height + origin_point.Y);
                //修正坐标轴横坐标的值
                fillStartPoint.X = ChartHelpers.fix_delta_value(fillStartPoint.X);
                fillStartPoint.Y = ChartHelpers.fix_delta_value(fillStartPoint.Y);
                fillEndPoint.X = ChartHelpers.fix_delta_x_value(fillEndPoint.X);
                fillEndPoint.Y = ChartHelpers.fix_delta_value(fillEndPoint.Y);
                if (isRiseCandleBar)
                {
                    list_rise_rectangle.Add(new LinePoint { Start = fillStartPoint, End = fillEndPoint });
                }
                else
                {
                    list_fall_rectangle.Add(new LinePoint { Start = fillStartPoint, End = fillEndPoint });
                }
            }
        }
    }
}
