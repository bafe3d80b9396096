/*
 * Draws an OHLC bar chart into a WPF DrawingVisual. Each candle becomes a vertical high-low wick,
 * a tick on the left at the open price and a tick on the right at the close price, drawn with the
 * rise or fall pen. DoPlot walks the series once: when bars are narrower than a pixel it merges
 * points that fall on the same pixel column, and it hands each resulting candle to CalculatePoint,
 * which picks the normal or the overturned geometry routine. Those routines only append segments
 * or rectangle corners to four shared lists, split by rise or fall and by line or rectangle.
 * DoPlot empties the lists first, fills them, then strokes the line lists or fills the rectangle
 * lists depending on bar width, and closes the drawing context last.
 */
using Privotec.Interface;
using Privotec.UI;
using Privotec.Interface.Axis;
using Privotec.Interface.DataProvider;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;


namespace Privotec.BusinessModule
{
    /// <summary>
    /// The class is itself the DrawingVisual: DoPlot renders into it through RenderOpen, and
    /// AsDrawingVisual hands back the same instance.
    /// </summary>
    public  class AmericanKLineVisual : CandleVisual
    {
        /// <summary>
        /// Primitive buffers are filled by the calculation routines and drained by DoPlot. Line
        /// lists hold a segment's two endpoints; rectangle lists hold two opposite corners of an
        /// axis-aligned box. They persist between calls and are emptied at the start of each
        /// DoPlot.
        /// </summary>
        List<LinePoint> list_rise_line = new List<LinePoint>();
        List<LinePoint> list_rise_rectangle = new List<LinePoint>();
        List<LinePoint> list_fall_line = new List<LinePoint>();
        List<LinePoint> list_fall_rectangle = new List<LinePoint>();


        /// <summary>
        /// Geometry objects are kept as fields, one per colour and shape kind. They are refilled
        /// through Open during DoPlot and are only used when segments are batched into a single
        /// geometry rather than drawn one call at a time.
        /// </summary>
        StreamGeometry streamGeoRedLine = new StreamGeometry();
        StreamGeometry streamGeoRedRectangle = new StreamGeometry();
        StreamGeometry streamGeoGreenLine = new StreamGeometry();
        StreamGeometry streamGeoGreenRectangle = new StreamGeometry();




    

        /// <summary>
        /// Each call replaces the visual's whole content: RenderOpen starts a new drawing,
        /// everything is clipped to plot_area, and the drawing is committed only when the context
        /// is closed. That is why the empty-series exit closes it too.
        /// </summary>
        public override void DoPlot()
        {
            var dc = RenderOpen();
            dc.PushClip(new RectangleGeometry(CandleParameter.plot_area));
            //清理工作
            list_rise_line.Clear();
            list_rise_rectangle.Clear();
            list_fall_line.Clear();
            list_fall_rectangle.Clear();


            // With no series, or an empty one, the context is closed at once and the visual stays
            // blank for this pass.
            if (CandleParameter.series_data == null || CandleParameter.series_data.is_empty)//if empty, return
            {
                dc.Close();
                return;
            }

            var current_series_data = CandleParameter.series_data;
            // This is the number of whole bar slots that fit across the plot. For example, a
            // 600-pixel width with stickInterval 2 and stickWidth 4 gives 600 / 6 = 100, so at
            // most 100 points are processed and the rest of the series is ignored.
            int bars = (int)(CandleParameter.plot_area.Width / (current_series_data.stickInterval + current_series_data.stickWidth));//the bar information

            int index = 0;
            // The accumulator is a new CandlePoint built from the first point of a column, so
            // merging changes that copy and never the series' own points.
            CandlePoint last_exist_point = null;//保留上一次遍历列表对象，需要修改此对象
            int last_left_position = -1;//保留K线最左边位置
            // index counts every point visited, so it equals the point's position in the list.
            // That lets the loop detect the last point and lets the calculation routines look up
            // points[i - 1].
            foreach (CandlePoint point_data in current_series_data.points)
            {
                // The slot limit is counted in raw points, not drawn candles, because merged
                // points also advance index.
                if (index == bars) break;

                // Bars at least one pixel wide are drawn one per point. The last point is also
                // drawn on its own for narrow bars, after any pending merged candle is flushed, so
                // nothing is left sitting in the accumulator when the loop ends.
                if (current_series_data.stickWidth >= 1 || current_series_data.points.Count - 1 == index)//直接绘制线
                {
                    if (last_exist_point != null)
                    {
                        // Flushes the pending merged candle before the current point is drawn,
                        // positioning it with the current index.
                        CalculatePointToList(index, last_exist_point, current_series_data, CandleParameter.plot_area);
                        last_exist_point = null;
                    }
                    CalculatePoint(index, point_data, current_series_data, CandleParameter.plot_area);
                    index++;
                }
                else
                {
                    //左边位置已经存在则合并对象
                    int pixel = (int)(index * current_series_data.stickWidth + current_series_data.leftDefaultMargin);
                    // The pixel column is the truncated left edge of the bar. With stickWidth 0.25
                    // and leftDefaultMargin 0, indices 0 to 3 all give column 0 and index 4 gives
                    // column 1. When the column changes, the candle gathered for the previous
                    // column is drawn at the current index and the accumulator is reset. Index 0
                    // skips this because nothing has been gathered yet.
                    if (last_left_position != pixel && index != 0)
                    {
                        CalculatePointToList(index, last_exist_point, current_series_data, CandleParameter.plot_area);
                        last_exist_point = null;
                    }
                    //如果点对象还没有初始化
                    if (last_exist_point == null)
                    {
                        // The first point of a new column seeds the accumulator with its own date,
                        // high, low, open and close; that open remains the merged candle's open.
                        last_exist_point = new CandlePoint(point_data.date_time, point_data.high, point_data.low, point_data.open, point_data.close);
                    }
                    //核心算法	高：高者为高，低：低者为低，开   ：首个开者为开换言之就是前值，收：末值
                    if (last_left_position == pixel)
                    {
                        // Later points in the same column widen high and low and overwrite close
                        // and date, so the merged candle ends at the column's last point. The
                        // seeding point skips this because last_left_position still holds the
                        // previous column. For example, (H 10, L 8, O 9, C 9.5) then (H 11, L 8.5,
                        // O 9.5, C 10) merge to H 11, L 8, O 9, C 10.
                        if (point_data.high > last_exist_point.high) last_exist_point.high = point_data.high;
                        if (point_data.low < last_exist_point.low) last_exist_point.low = point_data.low;
                        last_exist_point.close = point_data.close;
                        last_exist_point.date_time = point_data.date_time;
                    }
                    // Recording the column after the merge test makes the next point in the same
                    // column merge instead of flush.
                    last_left_position = pixel;
                    index++;
                }
            }
            streamGeoRedLine.Clear();
            streamGeoRedRectangle.Clear();

            streamGeoRedLine.Clear();
            streamGeoGreenRectangle.Clear();
            //最后计算绘制线
            if (CandleParameter.auto_line_width || current_series_data.stickWidth < 6)
            {
                // Lines are drawn when auto_line_width is set or bars are under 6 pixels. This
                // pairs with the stickWidth > 5 test in the calculation routines, which sends
                // wicks and ticks to the rectangle lists only when auto_line_width is off. With
                // IsUseDrawLine each segment gets its own DrawLine call; otherwise all segments of
                // a colour are batched into one geometry.
                if (IsUseDrawLine)
                {
                    //绘制红色K线
                    foreach (LinePoint line in list_rise_line)
                    {
                        dc.DrawLine(CandleParameter.rise_pen, line.Start, line.End);
                    }

                    //绘制绿色K线
                    foreach (LinePoint line in list_fall_line)
                    {
                        dc.DrawLine(CandleParameter.fall_pen, line.Start, line.End);
                    }
                }
                else
                {
                    using (StreamGeometryContext geo = streamGeoRedLine.Open())
                    {
                        //绘制红色K线
                        foreach (LinePoint red_line in list_rise_line)
                        {
                            // Each segment is its own open, unfilled figure, so nothing is filled
                            // between segments and only the pen strokes them.
                            geo.BeginFigure(red_line.Start, false, false);
                            geo.LineTo(red_line.End, true, false);
                        }
                        geo.Close();
                    }
                    // The theme brush is passed as the fill, but every figure was begun as
                    // unfilled, so only the rise pen shows.
                    dc.DrawGeometry(
                        Theme.Brushes[BrushKeys.F1], //The brush can got from thema
                        CandleParameter.rise_pen,
                        streamGeoRedLine
                        );

                    using (StreamGeometryContext geo = streamGeoGreenLine.Open())
                    {
                        //绘制绿色K线
                        foreach (LinePoint green_line in list_fall_line)
                        {
                            geo.BeginFigure(green_line.Start, false, false);
                            geo.LineTo(green_line.End, true, false);
                        }
                        geo.Close();
                    }
                    dc.DrawGeometry(
                        Theme.Brushes[BrushKeys.F1],
                        CandleParameter.fall_pen,
                        streamGeoGreenLine
                        );

                }
            }
            else
            {

                // Rectangles are used only for wide bars without auto_line_width. Each entry
                // becomes a closed, filled four-sided figure built from its two corners, and the
                // whole rise set is filled with the rise pen's own brush and outlined with that
                // same pen.
                using (StreamGeometryContext geo = streamGeoRedRectangle.Open())
                {
                    //绘制红色K线柱体
                    foreach (LinePoint red_rect in list_rise_rectangle)
                    {
                        Point pt1 = red_rect.Start;
                        Point pt2 = red_rect.End;
                        // The corner walk goes (x1,y1), (x2,y1), (x2,y2), (x1,y2) and back, so the
                        // box comes out the same whichever diagonal pair the entry stores.
                        geo.BeginFigure(new Point(pt1.X, pt1.Y), true, true);
                        geo.LineTo(new Point(pt2.X, pt1.Y), true, false);
                        geo.LineTo(new Point(pt2.X, pt2.Y), true, false);
                        geo.LineTo(new Point(pt1.X, pt2.Y), true, false);
                        geo.LineTo(new Point(pt1.X, pt1.Y), true, false);
                    }
                    geo.Close();
                }
                dc.DrawGeometry(
                    CandleParameter.rise_pen.Brush,
                    CandleParameter.rise_pen,
                    streamGeoRedRectangle
                    );

                using (StreamGeometryContext geo = streamGeoGreenRectangle.Open())
                {
                    //绘制绿色K线柱体
                    foreach (LinePoint green_rect in list_fall_rectangle)
                    {
                        Point pt1 = green_rect.Start;
                        Point pt2 = green_rect.End;
                        geo.BeginFigure(new Point(pt1.X, pt1.Y), true, true);
                        geo.LineTo(new Point(pt2.X, pt1.Y), true, false);
                        geo.LineTo(new Point(pt2.X, pt2.Y), true, false);
                        geo.LineTo(new Point(pt1.X, pt2.Y), true, false);
                        geo.LineTo(new Point(pt1.X, pt1.Y), true, false);
                    }
                    geo.Close();
                }
                // Falling bars are filled with the fall pen's brush and outlined with the fall pen
                // in the same way.
                dc.DrawGeometry(
                    CandleParameter.fall_pen.Brush,
                    CandleParameter.fall_pen,
                    streamGeoGreenRectangle
                    );

            }

            //情况数据 数据在外部刷新
            dc.Close();
        }

        /// <summary>
        /// Returns this instance, since the class is already the DrawingVisual that DoPlot renders
        /// into.
        /// </summary>
        public override DrawingVisual AsDrawingVisual()
        {
            return this;
        }

        /// <summary>
        /// Sends a candle to the overturned layout when IsOverTurn is set and to the normal layout
        /// otherwise; both append to the same four lists.
        /// </summary>
        private void CalculatePoint(int i, CandlePoint point_data, CandleLineDataSet current_series_data, Rect plot_area)
        {
            if (IsOverTurn)
            {
                CalculatePointToListWhenOverTurn(i, point_data, current_series_data, plot_area);
            }
            else
            {
                CalculatePointToList(i, point_data, current_series_data, plot_area);
            }

        }

        /// <summary>
        /// Turns one candle into primitives: first the high-low wick, then, for bars wider than one
        /// pixel, the open and close ticks. Y positions come from the y axis as a ratio of plot
        /// height, with higher ratios nearer the top; X positions come from the bar's slot index.
        /// Nothing is drawn here; results only go into the shared lists.
        /// </summary>
        private void CalculatePointToList(int i, CandlePoint point_data, CandleLineDataSet current_series_data, Rect plot_area)
        {
            //取得坐标
            Point origin = plot_area.TopLeft;
            double max_width = plot_area.Width;
            double max_height = plot_area.Height;

            // A bar counts as rising when close exceeds open. A flat bar takes its direction from
            // the previous point: open 10 and close 10 after a previous close of 9.5 is rising,
            // and after a previous close of 10 or more it is falling.
            bool is_rise_line = (point_data.close > point_data.open);//红线
            if (point_data.close == point_data.open && i > 0)
            {//平
                is_rise_line = current_series_data.points[i - 1].close < point_data.open;//前值小于开表示收涨，否则收跌
            }
            else if (point_data.close == point_data.open && i == 0)
            {
                // The first point has no predecessor, so a flat first bar is compared with the
                // series' pre_close; equal values count as falling.
                is_rise_line = point_data.close > current_series_data.pre_close;
            }


            //根据当前k线数据获取k线索引
            int index = CandleParameter.isMainCandle
                ? i
                : ((DiscreteAxis<DateTime>)CandleParameter.axis_x).value_to_index(point_data.date_time);
            // In the main candle chart the slot is the point's position; otherwise the x axis maps
            // the timestamp to a slot. A negative slot drops the candle and adds nothing to any
            // list.
            if (index < 0) return;
            // This is the left edge of the bar's slot. With stickWidth 5, stickInterval 2 and
            // leftDefaultMargin 5, slot 3 starts at 3 * 7 + 5 = 26.
            double offset = index * (current_series_data.stickWidth + current_series_data.stickInterval) + current_series_data.leftDefaultMargin;
            // The wick sits mid-bar: continuing that example, (5 - 1) / 2 = 2 puts it at x 28.
            double offset_exact = offset + ((current_series_data.stickWidth - 1) / 2);

            //高低计算
            double high_ratio = max_height * (1 - ((ContinousAxis<Double>)CandleParameter.axis_y).ConvertValueToRatio(point_data.high, current_series_data.points[0].open, IsUsePercentage));
            // High and low become Y by subtracting the axis ratio from 1, so ratio 1 lands at the
            // plot top and 0 at the bottom. The first point's open is passed to the axis as the
            // base, together with IsUsePercentage.
            double low_ratio = max_height * (1 - ((ContinousAxis<Double>)CandleParameter.axis_y).ConvertValueToRatio(point_data.low, current_series_data.points[0].open, IsUsePercentage));

            double offset_pos = offset_exact;
            var pt1 = new Point(offset_pos + origin.X, high_ratio + origin.Y);
            var pt2 = new Point(offset_pos + origin.X, low_ratio + origin.Y);
            //修复坐标
            var fixpt = ChartHelpers.FixStraightLinePoints(pt1, pt2, 1.0);
            // The adjusted endpoints from FixStraightLinePoints replace the raw ones and are the
            // reference for every tick placed below.
            var line_pt1 = fixpt[0];
            var line_pt2 = fixpt[1];


            #region 绘制外部 

            //K线像素宽度是1，绘制竖线
            if (current_series_data.stickWidth <= 1)
            {
                // Bars at most one pixel wide get only the wick; returning here skips both ticks.
                if (is_rise_line)
                    list_rise_line.Add(new LinePoint { Start = line_pt1, End = line_pt2 });
                else
                    list_fall_line.Add(new LinePoint { Start = line_pt1, End = line_pt2 });
                return;
            }
            //K线像素宽度大于1，绘制柱体
            else
            {
                // Wide bars without auto_line_width store the wick as a box 2k wide, where k =
                // (stickWidth - 1) / 6. For example, stickWidth 7 gives k = 1 and a wick spanning
                // x - 1 to x + 1. Otherwise the wick stays a one-pixel segment.
                if (is_rise_line)
                {
                    //像素较大时优化
                    if (!CandleParameter.auto_line_width && current_series_data.stickWidth > 5)
                    {
                        //竖线
                        list_rise_rectangle.Add(new LinePoint { Start = new Point(line_pt1.X - ((current_series_data.stickWidth - 1) / 6), line_pt1.Y), End = new Point(line_pt2.X + ((current_series_data.stickWidth - 1) / 6), line_pt2.Y) });
                    }
                    else
                    {
                        list_rise_line.Add(new LinePoint { Start = line_pt1, End = line_pt2 });
                    }
                }
                else
                {
                    //像素较大时优化
                    if (!CandleParameter.auto_line_width && current_series_data.stickWidth > 5)
                    {
                        list_fall_rectangle.Add(new LinePoint { Start = new Point(line_pt1.X - ((current_series_data.stickWidth - 1) / 6), line_pt1.Y), End = new Point(line_pt2.X + ((current_series_data.stickWidth - 1) / 6), line_pt2.Y) });
                    }
                    else
                    {
                        list_fall_line.Add(new LinePoint { Start = line_pt1, End = line_pt2 });
                    }
                }
            }
            #endregion

            #region 开盘  收盘

            // The NaN start values are overwritten in both branches below.
            double close_ratio = double.NaN;
            double delta_ratio = double.NaN;

            // close_ratio ends up as the Y of whichever of open and close is higher, and
            // delta_ratio as the pixel drop down to the other. Rising bars put close on top;
            // falling bars put open on top. With plot height 100, a close ratio of 0.8 and an open
            // ratio of 0.6 give 20 and 40, so the drop is 20.
            if (is_rise_line)
            {
                close_ratio = max_height * (1 - ((ContinousAxis<Double>)CandleParameter.axis_y).ConvertValueToRatio(point_data.close, current_series_data.points[0].open, IsUsePercentage));
                delta_ratio = max_height * (1 - ((ContinousAxis<Double>)CandleParameter.axis_y).ConvertValueToRatio(point_data.open, current_series_data.points[0].open, IsUsePercentage));

                delta_ratio = delta_ratio - close_ratio;
            }
            else
            {
                close_ratio = max_height * (1 - ((ContinousAxis<Double>)CandleParameter.axis_y).ConvertValueToRatio(point_data.open, current_series_data.points[0].open, IsUsePercentage));
                delta_ratio = max_height * (1 - ((ContinousAxis<Double>)CandleParameter.axis_y).ConvertValueToRatio(point_data.close, current_series_data.points[0].open, IsUsePercentage));

                delta_ratio = delta_ratio - close_ratio;
            }


            // close_pt1 is the top-left and close_pt2 the bottom-right of the open-close span,
            // running from the slot's left edge to that edge plus stickWidth. A rising bar has
            // close at the top Y and open at the bottom Y; a falling bar has the reverse. The code
            // below therefore always puts the left tick at open height and the right tick at close
            // height.
            var close_pt1 = new Point(offset + origin.X, close_ratio + origin.Y);//open
            var close_pt2 = new Point(offset + origin.X + current_series_data.stickWidth, close_ratio + delta_ratio + origin.Y);//close

            //修复坐标
            close_pt1.X = ChartHelpers.fix_delta_value(close_pt1.X);
            close_pt1.Y = ChartHelpers.fix_delta_value(close_pt1.Y);
            close_pt2.X = ChartHelpers.fix_delta_x_value(close_pt2.X);
            close_pt2.Y = ChartHelpers.fix_delta_value(close_pt2.Y);

            //绘制开盘  收盘
            if (is_rise_line)
            {
                // In the rectangle layout each tick is a band 2k tall, centred on its price,
                // running from the wick's side edge to the bar edge so it never overlaps the wick
                // box. With the default even-odd fill of a StreamGeometry, overlapping figures
                // would cancel. For example, ignoring the coordinate fixes, with left edge 20,
                // stickWidth 7, wick at 23 and k = 1, a rising bar's close tick spans x 24 to 27
                // and its open tick spans x 20 to 22.
                if (!CandleParameter.auto_line_width && current_series_data.stickWidth > 5)
                {
                    //开盘
                    if (close_pt1.Y - ((current_series_data.stickWidth - 1) / 6) < line_pt1.Y)
                    {
                        // When the top tick's upper edge would rise above the wick's top end, the
                        // band is split in two. One box spans from the wick's left edge to the
                        // bar's right edge, between the tick's upper edge and the wick top,
                        // capping the wick. A second box covers the tick from the wick's right
                        // edge down to the tick's lower edge. The two meet at the wick top without
                        // overlapping.
                        list_rise_rectangle.Add(new LinePoint { Start = new Point(line_pt1.X - ((current_series_data.stickWidth - 1) / 6), close_pt1.Y - ((current_series_data.stickWidth - 1) / 6)), End = new Point(close_pt2.X, line_pt1.Y) });
                        list_rise_rectangle.Add(new LinePoint { Start = new Point(line_pt1.X + ((current_series_data.stickWidth - 1) / 6), line_pt1.Y), End = new Point(close_pt2.X, close_pt1.Y + ((current_series_data.stickWidth - 1) / 6)) });
                    }
                    else
                    {
                        // In the normal case the close tick is a single band to the right of the
                        // wick, from x + k to the bar's right edge, between topY - k and topY + k.
                        list_rise_rectangle.Add(new LinePoint { Start = new Point(line_pt1.X + ((current_series_data.stickWidth - 1) / 6), close_pt1.Y - ((current_series_data.stickWidth - 1) / 6)), End = new Point(close_pt2.X, close_pt1.Y + ((current_series_data.stickWidth - 1) / 6)) });
                    }
                    //收盘
                    if (close_pt2.Y + ((current_series_data.stickWidth - 1) / 6) > line_pt2.Y)
                    {
                        // The same split is made at the bottom when the open tick's lower edge
                        // would pass the wick's bottom end, this time on the wick's left side.
                        list_rise_rectangle.Add(new LinePoint { Start = new Point(close_pt1.X, line_pt2.Y), End = new Point(line_pt2.X + ((current_series_data.stickWidth - 1) / 6), close_pt2.Y + ((current_series_data.stickWidth - 1) / 6)) });
                        list_rise_rectangle.Add(new LinePoint { Start = new Point(close_pt1.X, close_pt2.Y - ((current_series_data.stickWidth - 1) / 6)), End = new Point(line_pt2.X - ((current_series_data.stickWidth - 1) / 6), line_pt2.Y) });
                    }
                    else
                    {
                        // In the normal case the open tick is a band left of the wick, from the
                        // bar's left edge to x - k, centred on the open height.
                        list_rise_rectangle.Add(new LinePoint { Start = new Point(close_pt1.X, close_pt2.Y - ((current_series_data.stickWidth - 1) / 6)), End = new Point(line_pt2.X - ((current_series_data.stickWidth - 1) / 6), close_pt2.Y + ((current_series_data.stickWidth - 1) / 6)) });
                    }
                }
                else
                {
                    //开盘
                    list_rise_line.Add(new LinePoint { Start = new Point(close_pt2.X, close_pt1.Y), End = new Point(line_pt1.X, close_pt1.Y) });
                    //收盘
                    list_rise_line.Add(new LinePoint { Start = new Point(close_pt1.X, close_pt2.Y), End = new Point(line_pt1.X, close_pt2.Y) });
                }
            }
            else
            {
                // Falling bars mirror this: the top band, now at the open, sits left of the wick,
                // and the bottom band, at the close, sits right of it. The same split is made when
                // a band passes an end of the wick.
                if (!CandleParameter.auto_line_width && current_series_data.stickWidth > 5)
                {
                    //开盘
                    if (close_pt1.Y - ((current_series_data.stickWidth - 1) / 6) < line_pt1.Y)
                    {
                        list_fall_rectangle.Add(new LinePoint { Start = new Point(close_pt1.X, close_pt1.Y - ((current_series_data.stickWidth - 1) / 6)), End = new Point(line_pt2.X + ((current_series_data.stickWidth - 1) / 6), line_pt1.Y) });
                        list_fall_rectangle.Add(new LinePoint { Start = new Point(close_pt1.X, line_pt1.Y), End = new Point(line_pt2.X - ((current_series_data.stickWidth - 1) / 6), close_pt1.Y + ((current_series_data.stickWidth - 1) / 6)) });
                    }
                    else
                    {
                        list_fall_rectangle.Add(new LinePoint { Start = new Point(close_pt1.X, close_pt1.Y - ((current_series_data.stickWidth - 1) / 6)), End = new Point(line_pt2.X - ((current_series_data.stickWidth - 1) / 6), close_pt1.Y + ((current_series_data.stickWidth - 1) / 6)) });

                    }
                    //收盘
                    if (close_pt2.Y + ((current_series_data.stickWidth - 1) / 6) > line_pt2.Y)
                    {
                        list_fall_rectangle.Add(new LinePoint { Start = new Point(line_pt1.X - ((current_series_data.stickWidth - 1) / 6), line_pt2.Y), End = new Point(close_pt2.X, close_pt2.Y + ((current_series_data.stickWidth - 1) / 6)) });
                        list_fall_rectangle.Add(new LinePoint { Start = new Point(line_pt1.X + ((current_series_data.stickWidth - 1) / 6), close_pt2.Y - ((current_series_data.stickWidth - 1) / 6)), End = new Point(close_pt2.X, line_pt2.Y) });
                    }
                    else
                    {
                        list_fall_rectangle.Add(new LinePoint { Start = new Point(line_pt1.X + ((current_series_data.stickWidth - 1) / 6), close_pt2.Y - ((current_series_data.stickWidth - 1) / 6)), End = new Point(close_pt2.X, close_pt2.Y + ((current_series_data.stickWidth - 1) / 6)) });
                    }
                }
                else
                {
                    //开盘
                    list_fall_line.Add(new LinePoint { Start = close_pt1, End = new Point(line_pt1.X, close_pt1.Y) });
                    //收盘
                    list_fall_line.Add(new LinePoint { Start = close_pt2, End = new Point(line_pt1.X, close_pt2.Y) });
                }
            }


            #endregion
        }


        /// <summary>
        /// Follows the same steps as CalculatePointToList, with two differences. The axis is always
        /// asked for plain ratios (the percentage flag is false). In the rectangle layout, the
        /// overflow tests and split boxes use the opposite edge of each tick band: the tick at
        /// close_pt1.Y is tested with its +k edge against line_pt1.Y, and the tick at close_pt2.Y
        /// with its -k edge against line_pt2.Y.
        /// </summary>
        private void CalculatePointToListWhenOverTurn(int i, CandlePoint point_data, CandleLineDataSet current_series_data, Rect plot_area)
        {
            //取得坐标
            Point origin = plot_area.TopLeft;
            double max_width = plot_area.Width;
            double max_height = plot_area.Height;

            // The direction rule matches the normal layout, including the pre_close comparison for
            // a flat first bar.
            bool is_rise_line = (point_data.close > point_data.open);//红线
            if (point_data.close == point_data.open && i > 0)
            {//平
                is_rise_line = current_series_data.points[i - 1].close < point_data.open;//前值小于开表示收涨，否则收跌
            }
            else if (point_data.close == point_data.open && i == 0)
            {
                is_rise_line = point_data.close > current_series_data.pre_close;
            }


            //根据当前k线数据获取k线索引
            int index = CandleParameter.isMainCandle
                ? i
                : ((DiscreteAxis<DateTime>)CandleParameter.axis_x).value_to_index(point_data.date_time);
            // A negative slot drops the candle here as well, before anything is added.
            if (index < 0) return;
            double offset = index * (current_series_data.stickWidth + current_series_data.stickInterval) + current_series_data.leftDefaultMargin;
            double offset_exact = offset + ((current_series_data.stickWidth - 1) / 2);

            //高低计算
            double high_ratio = max_height * (1 - ((ContinousAxis<Double>)CandleParameter.axis_y).ConvertValueToRatio(point_data.high, current_series_data.points[0].open, false));
            // Both ends pass false for the percentage flag whatever IsUsePercentage holds, while
            // the first point's open is still passed as the base.
            double low_ratio = max_height * (1 - ((ContinousAxis<Double>)CandleParameter.axis_y).ConvertValueToRatio(point_data.low, current_series_data.points[0].open, false));

            double offset_pos = offset_exact;
            var pt1 = new Point(offset_pos + origin.X, high_ratio + origin.Y);
            var pt2 = new Point(offset_pos + origin.X, low_ratio + origin.Y);
            //修复坐标
            var fixpt = ChartHelpers.FixStraightLinePoints(pt1, pt2, 1.0);
            var line_pt1 = fixpt[0];
            var line_pt2 = fixpt[1];


            #region 绘制外部 

            //K线像素宽度是1，绘制竖线
            if (current_series_data.stickWidth <= 1)
            {
                if (is_rise_line)
                    list_rise_line.Add(new LinePoint { Start = line_pt1, End = line_pt2 });
                else
                    list_fall_line.Add(new LinePoint { Start = line_pt1, End = line_pt2 });
                return;
            }
            //K线像素宽度大于1，绘制柱体
            else
            {
                if (is_rise_line)
                {
                    //像素较大时优化
                    if (!CandleParameter.auto_line_width && current_series_data.stickWidth > 5)
                    {
                        //竖线
                        list_rise_rectangle.Add(new LinePoint { Start = new Point(line_pt1.X - ((current_series_data.stickWidth - 1) / 6), line_pt1.Y), End = new Point(line_pt2.X + ((current_series_data.stickWidth - 1) / 6), line_pt2.Y) });
                    }
                    else
                    {
                        list_rise_line.Add(new LinePoint { Start = line_pt1, End = line_pt2 });
                    }
                }
                else
                {
                    //像素较大时优化
                    if (!CandleParameter.auto_line_width && current_series_data.stickWidth > 5)
                    {
                        list_fall_rectangle.Add(new LinePoint { Start = new Point(line_pt1.X - ((current_series_data.stickWidth - 1) / 6), line_pt1.Y), End = new Point(line_pt2.X + ((current_series_data.stickWidth - 1) / 6), line_pt2.Y) });
                    }
                    else
                    {
                        list_fall_line.Add(new LinePoint { Start = line_pt1, End = line_pt2 });
                    }
                }
            }
            #endregion

            #region 开盘  收盘

            double close_ratio = double.NaN;
            double delta_ratio = double.NaN;

            // As before, close_pt1 gets the close for rising bars and the open for falling ones,
            // and delta_ratio holds the offset to the other price.
            if (is_rise_line)
            {
                close_ratio = max_height * (1 - ((ContinousAxis<Double>)CandleParameter.axis_y).ConvertValueToRatio(point_data.close, current_series_data.points[0].open, false));
                delta_ratio = max_height * (1 - ((ContinousAxis<Double>)CandleParameter.axis_y).ConvertValueToRatio(point_data.open, current_series_data.points[0].open, false));

                delta_ratio = delta_ratio - close_ratio;
            }
            else
            {
                close_ratio = max_height * (1 - ((ContinousAxis<Double>)CandleParameter.axis_y).ConvertValueToRatio(point_data.open, current_series_data.points[0].open, false));
                delta_ratio = max_height * (1 - ((ContinousAxis<Double>)CandleParameter.axis_y).ConvertValueToRatio(point_data.close, current_series_data.points[0].open, false));

                delta_ratio = delta_ratio - close_ratio;
            }


            var close_pt1 = new Point(offset + origin.X, close_ratio + origin.Y);//open
            var close_pt2 = new Point(offset + origin.X + current_series_data.stickWidth, close_ratio + delta_ratio + origin.Y);//close

            //修复坐标
            close_pt1.X = ChartHelpers.fix_delta_value(close_pt1.X);
            close_pt1.Y = ChartHelpers.fix_delta_value(close_pt1.Y);
            close_pt2.X = ChartHelpers.fix_delta_x_value(close_pt2.X);
            close_pt2.Y = ChartHelpers.fix_delta_value(close_pt2.Y);

            //绘制开盘  收盘
            if (is_rise_line)
            {
                // The overflow test here adds k to close_pt1.Y and checks whether that is greater
                // than line_pt1.Y, the reverse of the normal layout. When it holds, the split
                // boxes run between close_pt1.Y + k and line_pt1.Y on either side of the wick's
                // right edge.
                if (!CandleParameter.auto_line_width && current_series_data.stickWidth > 5)
                {
                    //开盘
                    if (close_pt1.Y + ((current_series_data.stickWidth - 1) / 6) > line_pt1.Y)
                    {
                        list_rise_rectangle.Add(new LinePoint { Start = new Point(line_pt1.X - ((current_series_data.stickWidth - 1) / 6), close_pt1.Y + ((current_series_data.stickWidth - 1) / 6)), End = new Point(close_pt2.X, line_pt1.Y) });
                        list_rise_rectangle.Add(new LinePoint { Start = new Point(line_pt1.X + ((current_series_data.stickWidth - 1) / 6), line_pt1.Y), End = new Point(close_pt2.X, close_pt1.Y - ((current_series_data.stickWidth - 1) / 6)) });
                    }
                    else
                    {
                        // Otherwise the tick is the same right-hand band as in the normal layout,
                        // from x + k to the bar edge.
                        list_rise_rectangle.Add(new LinePoint { Start = new Point(line_pt1.X + ((current_series_data.stickWidth - 1) / 6), close_pt1.Y - ((current_series_data.stickWidth - 1) / 6)), End = new Point(close_pt2.X, close_pt1.Y + ((current_series_data.stickWidth - 1) / 6)) });
                    }
                    //收盘
                    if (close_pt2.Y - ((current_series_data.stickWidth - 1) / 6) < line_pt2.Y)
                    {
                        // The second tick is tested with close_pt2.Y - k against line_pt2.Y using
                        // less-than, again mirrored, and is split at line_pt2.Y when the test
                        // holds.
                        list_rise_rectangle.Add(new LinePoint { Start = new Point(close_pt1.X, line_pt2.Y), End = new Point(line_pt2.X + ((current_series_data.stickWidth - 1) / 6), close_pt2.Y - ((current_series_data.stickWidth - 1) / 6)) });
                        list_rise_rectangle.Add(new LinePoint { Start = new Point(close_pt1.X, close_pt2.Y + ((current_series_data.stickWidth - 1) / 6)), End = new Point(line_pt2.X - ((current_series_data.stickWidth - 1) / 6), line_pt2.Y) });
                    }
                    else
                    {
                        list_rise_rectangle.Add(new LinePoint { Start = new Point(close_pt1.X, close_pt2.Y - ((current_series_data.stickWidth - 1) / 6)), End = new Point(line_pt2.X - ((current_series_data.stickWidth - 1) / 6), close_pt2.Y + ((current_series_data.stickWidth - 1) / 6)) });
                    }
                }
                else
                {
                    //开盘
                    list_rise_line.Add(new LinePoint { Start = new Point(close_pt2.X, close_pt1.Y), End = new Point(line_pt1.X, close_pt1.Y) });
                    //收盘
                    list_rise_line.Add(new LinePoint { Start = new Point(close_pt1.X, close_pt2.Y), End = new Point(line_pt1.X, close_pt2.Y) });
                }
            }
            else
            {
                // Falling bars use the same mirrored tests, with the first tick on the wick's left
                // side and the second on its right.
                if (!CandleParameter.auto_line_width && current_series_data.stickWidth > 5)
                {
                    //开盘
                    if (close_pt1.Y + ((current_series_data.stickWidth - 1) / 6) > line_pt1.Y)
                    {
                        list_fall_rectangle.Add(new LinePoint { Start = new Point(close_pt1.X, close_pt1.Y + ((current_series_data.stickWidth - 1) / 6)), End = new Point(line_pt2.X + ((current_series_data.stickWidth - 1) / 6), line_pt1.Y) });
                        list_fall_rectangle.Add(new LinePoint { Start = new Point(close_pt1.X, line_pt1.Y), End = new Point(line_pt2.X - ((current_series_data.stickWidth - 1) / 6), close_pt1.Y - ((current_series_data.stickWidth - 1) / 6)) });
                    }
                    else
                    {
                        list_fall_rectangle.Add(new LinePoint { Start = new Point(close_pt1.X, close_pt1.Y - ((current_series_data.stickWidth - 1) / 6)), End = new Point(line_pt2.X - ((current_series_data.stickWidth - 1) / 6), close_pt1.Y + ((current_series_data.stickWidth - 1) / 6)) });

                    }
                    //收盘
                    if (close_pt2.Y - ((current_series_data.stickWidth - 1) / 6) < line_pt2.Y)
                    {
                        list_fall_rectangle.Add(new LinePoint { Start = new Point(line_pt1.X - ((current_series_data.stickWidth - 1) / 6), line_pt2.Y), End = new Point(close_pt2.X, close_pt2.Y - ((current_series_data.stickWidth - 1) / 6)) });
                        list_fall_rectangle.Add(new LinePoint { Start = new Point(line_pt1.X + ((current_series_data.stickWidth - 1) / 6), close_pt2.Y + ((current_series_data.stickWidth - 1) / 6)), End = new Point(close_pt2.X, line_pt2.Y) });
                    }
                    else
                    {
                        list_fall_rectangle.Add(new LinePoint { Start = new Point(line_pt1.X + ((current_series_data.stickWidth - 1) / 6), close_pt2.Y - ((current_series_data.stickWidth - 1) / 6)), End = new Point(close_pt2.X, close_pt2.Y + ((current_series_data.stickWidth - 1) / 6)) });
                    }
                }
                else
                {
                    //开盘
                    list_fall_line.Add(new LinePoint { Start = close_pt1, End = new Point(line_pt1.X, close_pt1.Y) });
                    //收盘
                    list_fall_line.Add(new LinePoint { Start = close_pt2, End = new Point(line_pt1.X, close_pt2.Y) });
                }
            }


            #endregion
        }

    }

}
