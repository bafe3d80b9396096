/*
 * Draws price data as an area chart: a polyline through one price per bar, with a vertical
 * gradient fill beneath it down to the bottom of the plot area. DoPlot walks the series and passes
 * each bar, or a merged group of bars when sticks are narrower than a pixel, to
 * CalculatePointToList. That method turns the bar into a screen point in list_point. DoPlot then
 * builds the line geometry and the fill polygon from those points and draws both inside a clip.
 * The point lists and geometries are instance fields, reused and cleared on every DoPlot.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Privotec.Interface;
using Privotec.Interface.Axis;
using Privotec.Interface.DataProvider;
using Privotec.UI;
using Flight.Base;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// 面积图(KLine)
    /// </summary>
    public class AreaMapKLineVisual : CandleVisual
    {
        /// <summary>
        /// Screen points of the line in plotting order, appended only by CalculatePointToList; a
        /// bar whose date is not on the x axis adds nothing.
        /// </summary>
        List<Point> list_point = new List<Point>();
        /// <summary>
        /// Fill polygon: the bottom edge under the first point, each line point one pixel lower,
        /// then the bottom edge under the last point.
        /// </summary>
        List<Point> list_background_point = new List<Point>();
        StreamGeometry streamGeoLine = new StreamGeometry();
        StreamGeometry streamGeoBackground = new StreamGeometry();
        Pen linePen;
        /// <summary>
        /// Color is a value type, so the alpha changes made later in DoPlot alter only this copy,
        /// which is reloaded from the parameters on each call.
        /// </summary>
        Color fillBrush;
        public override void DoPlot()
        {
            linePen = this.CandleParameter.line_pen;
            fillBrush = this.CandleParameter.area_fill_color;

            DrawingContext drawCtx = RenderOpen();
            // Everything drawn below is clipped to the plot area, so points that map outside it
            // are cut off rather than spilling over the axes.
            drawCtx.PushClip(new RectangleGeometry(this.CandleParameter.plot_area));
            list_point.Clear();
            list_background_point.Clear();

            if (this.CandleParameter.series_data == null || this.CandleParameter.series_data.is_empty)
            {
                drawCtx.Close();
                return;
            }
            CandleLineDataSet _curr_series_data = this.CandleParameter.series_data;

            // Number of bar slots that fit across the plot; e.g. width 600 with interval 2 and
            // stick width 4 gives 600 / 6 = 100.
            int points_count = (int)(this.CandleParameter.plot_area.Width / (_curr_series_data.stickInterval + _curr_series_data.stickWidth));
            if (points_count == 0)
            {
                drawCtx.Close();
                return;
            }
            #region 画线图(计算)

            int pointCount = 0;
            CandlePoint curPoint = null;
            int oldTempX = -1;
            foreach (CandlePoint item in _curr_series_data.points)
            {
                // A NaN close is not plotted but still takes an index, so later bars keep their x
                // slots and the line joins the neighbours across the gap.
                if (double.IsNaN(item.close))
                {
                    pointCount++;
                    continue;
                }
                if (pointCount == points_count)
                {
                    break;
                }

                // With sticks at least one pixel wide each bar gets its own point. The last bar
                // also takes this path, so any pending merged bar is emitted before it.
                if (_curr_series_data.stickWidth >= 1 || _curr_series_data.points.Count - 1 == pointCount)
                {
                    if (curPoint != null)
                    {
                        CalculatePointToList(drawCtx, pointCount, curPoint, _curr_series_data, this.CandleParameter.plot_area);
                        curPoint = null;
                    }
                    CalculatePointToList(drawCtx, pointCount, item, _curr_series_data, this.CandleParameter.plot_area);
                }
                else
                {
                    // Pixel column of this bar. With stick width 0.25 and margin 0, bars 0 to 3
                    // give column 0 and bars 4 to 7 give column 1, so each group of four shares a
                    // column.
                    int tempX = (int)(pointCount * _curr_series_data.stickWidth + _curr_series_data.leftDefaultMargin);
                    // A new column emits the merged bar of the previous column, using the index of
                    // the bar that opened the new column.
                    if (oldTempX != tempX && curPoint != null)
                    {
                        CalculatePointToList(drawCtx, pointCount, curPoint, _curr_series_data, this.CandleParameter.plot_area);
                        curPoint = null;
                    }
                    if (curPoint == null)
                    {
                        curPoint = new CandlePoint(item.date_time, item.high, item.low, item.open, item.close);
                    }
                    // Within a column the merged bar keeps the first open, widens high and low,
                    // and takes the latest close and time.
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
            // Nothing mapped to the axis, so there is no line to draw.
            if (list_point.Count == 0)
            {
                drawCtx.Close();
                return;
            }
            #region 画面积图
            this.streamGeoLine.Clear();
            this.streamGeoBackground.Clear();
            // The polygon starts at the bottom of the plot area directly below the first line
            // point.
            this.list_background_point.Add(new Point(this.list_point[0].X, this.CandleParameter.plot_area.Height + this.CandleParameter.plot_area.TopLeft.Y));
            using (StreamGeometryContext lineContext = this.streamGeoLine.Open())
            {
                for (int i = 0; i < list_point.Count; i++)
                {
                    // Shifting the fill one pixel down keeps its top edge just under the stroke.
                    list_background_point.Add(new Point(this.list_point[i].X, this.list_point[i].Y + 1));
                    if (i == 0)
                    {
                        // The line figure is open and not filled, so the brush passed when drawing
                        // it does not paint anything; only linePen is visible.
                        lineContext.BeginFigure(this.list_point[0], false, false);
                    }
                    else
                    {
                        lineContext.LineTo(this.list_point[i], true, true);
                    }
                }
                lineContext.Close();
            }
            // Closing at the bottom below the last point makes the fill a closed shape between the
            // line and the plot bottom.
            this.list_background_point.Add(new Point(this.list_point[this.list_point.Count - 1].X, this.CandleParameter.plot_area.Height + this.CandleParameter.plot_area.TopLeft.Y));
            drawCtx.DrawGeometry((System.Windows.Media.Brush)Theme.Brushes[BrushKeys.F1], linePen, this.streamGeoLine);
            using (StreamGeometryContext backContext = this.streamGeoBackground.Open())
            {
                for (int i = 0; i < this.list_background_point.Count; i++)
                {
                    if (i == 0)
                    {
                        // This figure is filled and closed, so the final LineTo back to the start
                        // completes the bottom edge.
                        backContext.BeginFigure(this.list_background_point[0], true, true);
                    }
                    else
                    {
                        backContext.LineTo(this.list_background_point[i], true, true);
                    }
                }
                backContext.Close();
            }
            LinearGradientBrush lgbrush = new LinearGradientBrush();
            // Vertical gradient in bounding-box units, from the top of the fill area to its
            // bottom.
            lgbrush.StartPoint = new Point(0.5, 0);
            lgbrush.EndPoint = new Point(0.5, 1);
            ///背景画刷的开始颜色
            fillBrush.A = 70;
            GradientStop gs1 = new GradientStop();
            gs1.Offset = 0;
            gs1.Color = fillBrush;
            lgbrush.GradientStops.Add(gs1);
            ///背景画刷的结束颜色
            fillBrush.A = 0;
            GradientStop gs2 = new GradientStop();
            gs2.Offset = 1;
            gs2.Color = fillBrush;
            lgbrush.GradientStops.Add(gs2);
            drawCtx.DrawGeometry(lgbrush, null, this.streamGeoBackground);
            #endregion
            list_point.Clear();
            list_background_point.Clear();
            drawCtx.Close();
        }
        public override DrawingVisual AsDrawingVisual()
        {
            return (this);
        }
        /// <summary>
        /// Maps one bar to a point in list_point, or adds nothing when its date cannot be placed on
        /// the x axis.
        /// </summary>
        private void CalculatePointToList(DrawingContext dc, int i, Privotec.Interface.DataProvider.CandlePoint point_data, Privotec.Interface.DataProvider.CandleLineDataSet current_series_data, System.Windows.Rect plot_area)
        {
            Point origin_point = plot_area.TopLeft;
            double plot_area_width = plot_area.Width;
            double plot_area_height = plot_area.Height;

            // The main chart uses the loop position as the slot index; other charts look the bar's
            // date up on the shared time axis, and a negative result means the date is not there.
            int index = this.CandleParameter.isMainCandle ? i : ((Privotec.Interface.DiscreteAxis<DateTime>)this.CandleParameter.axis_x).value_to_index(point_data.date_time);
            if (index < 0) return;


            double stickwidth = current_series_data.stickWidth;
            // Center of the stick slot. For example, index 3, width 5, interval 1, margin 10 and
            // origin 0 give 3 * 6 + 10 + 2 = 30.
            double x_candle = Privotec.Interface.ChartHelpers.fix_delta_value((int)(index * (stickwidth + current_series_data.stickInterval) + current_series_data.leftDefaultMargin + (stickwidth - 1) / 2 + origin_point.X));//由于图形尺寸变化由四舍五入改为取整

            double y_candle;
            // y is the plot height times one minus the axis ratio, because screen y grows
            // downward. Height 200 and ratio 0.25 give 150 below the top. The first bar's open is
            // the base for percentage mode.
            switch (this.SourcePrice)
            {
                case KLineSourcePrice.HIGH:
                    y_candle = Privotec.Interface.ChartHelpers.fix_delta_value((int)(plot_area_height * (1 - ((ContinousAxis<double>)this.CandleParameter.axis_y).ConvertValueToRatio(point_data.high, current_series_data.points[0].open, this.IsUsePercentage)) + origin_point.Y));
                    break;
                case KLineSourcePrice.LOW:
                    y_candle = Privotec.Interface.ChartHelpers.fix_delta_value((int)(plot_area_height * (1 - ((ContinousAxis<double>)this.CandleParameter.axis_y).ConvertValueToRatio(point_data.low, current_series_data.points[0].open, this.IsUsePercentage)) + origin_point.Y));
                    break;
                case KLineSourcePrice.OPEN:
                    y_candle = Privotec.Interface.ChartHelpers.fix_delta_value((int)(plot_area_height * (1 - ((ContinousAxis<double>)this.CandleParameter.axis_y).ConvertValueToRatio(point_data.open, current_series_data.points[0].open, this.IsUsePercentage)) + origin_point.Y));
                    break;
                case KLineSourcePrice.HL2:
                    y_candle = Privotec.Interface.ChartHelpers.fix_delta_value((int)(plot_area_height * (1 - ((ContinousAxis<double>)this.CandleParameter.axis_y).ConvertValueToRatio((point_data.high + point_data.low) / 2, current_series_data.points[0].open, this.IsUsePercentage)) + origin_point.Y));
                    break;
                case KLineSourcePrice.HLC3:
                    y_candle = Privotec.Interface.ChartHelpers.fix_delta_value((int)(plot_area_height * (1 - ((ContinousAxis<double>)this.CandleParameter.axis_y).ConvertValueToRatio((point_data.high + point_data.low + point_data.close) / 3, current_series_data.points[0].open, this.IsUsePercentage)) + origin_point.Y));
                    break;
                case KLineSourcePrice.OHLC4:
                // Both four-price averages use the same formula. CLOSE and any unlisted source
                // fall through to the close price.
                case KLineSourcePrice.HLOC4:
                    y_candle = Privotec.Interface.ChartHelpers.fix_delta_value((int)(plot_area_height * (1 - ((ContinousAxis<double>)this.CandleParameter.axis_y).ConvertValueToRatio((point_data.high + point_data.low + point_data.open + point_data.close) / 4, current_series_data.points[0].open, this.IsUsePercentage)) + origin_point.Y));
                    break;
                case KLineSourcePrice.CLOSE:
                default:
                    y_candle = Privotec.Interface.ChartHelpers.fix_delta_value((int)(plot_area_height * (1 - ((ContinousAxis<double>)this.CandleParameter.axis_y).ConvertValueToRatio(point_data.close, current_series_data.points[0].open, this.IsUsePercentage)) + origin_point.Y));
                    break;
            }

            list_point.Add(new Point(x_candle, y_candle));
        }
    }
}
