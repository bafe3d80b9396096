/*
 * Draws candle bodies, thin candle lines and volume columns for every series in columnParameter
 * into this visual. DoPlot walks each series, maps point times to axis indices with
 * value_to_index, and passes each drawable point to CalculatePoint. CalculatePoint turns the
 * point's begin and end values into pixel y values and picks a rectangle or a line based on the
 * series kind and line width. One StreamGeometry per series position is kept in _geometryList and
 * reused across calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Privotec.Interface;
using Privotec.UI;


namespace Privotec.BusinessModule
{
    public class CandleColumnVisual : DrawingVisual, IColumnVisual, IPaintDrawingVisual
    {
        public CandleColumnLineParameter columnParameter { get; set; } = new CandleColumnLineParameter();

        /// <summary>
        /// Indexed by series position; the list grows only when more series appear than on earlier
        /// calls, and each entry is cleared before reuse.
        /// </summary>
        private List<StreamGeometry> _geometryList = new List<StreamGeometry>();

        public void DoPlot()
        {
            // With no series the visual is not reopened, so the previous drawing stays on screen.
            if (this.columnParameter.seriesDatas == null)
            {
                return;
            }
            var dc = this.RenderOpen();
            var rc = columnParameter.plot_area;
            int geometryIndex = 0;
            
            foreach (var series in columnParameter.seriesDatas)
            {
                if (_geometryList.Count == geometryIndex)
                {
                    _geometryList.Add(new StreamGeometry());
                }
                _geometryList[geometryIndex].Clear();
                // A negative series width means the width from columnParameter is used instead.
                double lineWidth = series.LineWidth < 0 ? columnParameter.LineWidth : series.LineWidth;
                
                using(StreamGeometryContext ctx = _geometryList[geometryIndex].Open())
                {
                    int ppcount = 0;
                    ColumnPonit previousPoint = null;
                    int previousLocationStake  = -1;
                    int previousIndex = -1;

                    // Candles narrower than one pixel need thinning, because several sticks can
                    // land in the same pixel column.
                    bool isDrawCBar = series.IsCandle && lineWidth > 0 && lineWidth < 1;

                    foreach (var ppt in series.points)
                    {
                        ppcount++;
                        int index = this.columnParameter.axis_x.value_to_index(ppt.date_time);
                        // Points with a NaN value, or with a time the x axis cannot place (index
                        // -1), are skipped.
                        if (double.IsNaN(ppt.endValue) || double.IsNaN(ppt.beginValue) || index == -1)
                        {
                            continue;
                        }

                        // The pending point in the column branch is flushed when the column
                        // changes, and the last pending point is drawn after the loop.
                        if (!isDrawCBar)
                        {
                            CalculatePoint(lineWidth, rc, series, ppt, index, dc);
                        }
                        else
                        {
                            // Truncating to int groups sticks by whole pixel. With stickWidth 0.3,
                            // stickInterval 0.2 and margin 2, indices 0 and 1 both give 2; index 2
                            // gives 3, which triggers the flush, so only index 1 is drawn for that
                            // column.
                            int locationStake = (int) (index * (columnParameter.stickWidth + columnParameter.stickInterval) + columnParameter.leftDefaultMargin);
                            if (previousLocationStake!=locationStake && previousPoint != null)
                            {
                                CalculatePoint(lineWidth, rc, series, previousPoint, previousIndex, dc);   
                            }
                            previousLocationStake = locationStake;
                            previousPoint = ppt;
                            previousIndex = index;
                        }
                    }
                    if (previousPoint != null)
                    {
                        CalculatePoint(lineWidth, rc, series, previousPoint, previousIndex, dc);
                    }
                    ctx.Close();
                }
                
                // Only series that are filled and wider than one pixel get the pen's brush as
                // fill.
                if (!series.isFill || lineWidth <= 1)
                {
                    dc.DrawGeometry(null,series.pen,_geometryList[geometryIndex]);
                }
                else
                {
                    dc.DrawGeometry(series.pen.Brush, series.pen, _geometryList[geometryIndex]);
                }
                geometryIndex++;
            }

            dc.Close();
        }

        private void CalculatePoint(double width, Rect dcRect, ColumnDataSet series, ColumnPonit p, int index, DrawingContext dc)
        {
            var tl = dcRect.TopLeft;
            var dcwidth = dcRect.Width;
            var dcheight = dcRect.Height;

            // The end value gives the upper y and the begin value the lower one, each measured
            // down from the top of the plot area.
            var yTopData = dcheight * (1 - columnParameter.axis_y.ConvertValueToRatio(p.endValue)) + tl.Y;
            var yLowData = dcheight * (1 - columnParameter.axis_y.ConvertValueToRatio(p.beginValue)) + tl.Y;
            
            // A non-candle series on a non-empty axis is drawn as a one-pixel vertical line at
            // index/count of the plot width, whatever the stick width.
            if (!series.IsCandle && columnParameter.axis_x.count != 0) //用于绘制竖线,交易量状态下需要这么处理
            {
                var x = dcwidth * index / columnParameter.axis_x.count + tl.X;

                var topStart = new Point(x, yTopData);
                var lowStart = new Point(x, yLowData);
                var points= ChartHelpers.FixStraightLinePoints(topStart, lowStart, 1);
                dc.DrawLine(series.pen, points[0], points[1]);
                return;
            }
                  
            // A one-pixel candle whose top and bottom fall in the same whole pixel is drawn as a
            // zero-width rectangle, so only the pen stroke marks it.
            if (width == 1 && (int)yTopData == (int)yLowData)
            {
                var x = index*(columnParameter.stickWidth + columnParameter.stickInterval) +
                        columnParameter.leftDefaultMargin + tl.X + columnParameter.stickWidth/2;

                var top = new Point(x, yTopData);
                var low = new Point(x, yLowData);
                dc.DrawRectangle(series.pen.Brush, series.pen, new Rect(top, low));
                return;
            }

            if (width > 1)
            {
                // The body is centred on the stick. For example, index 3, stickWidth 8,
                // stickInterval 2, margin 5, left edge 0 and width 6 give a centre of 39 and edges
                // at 36 and 42, before ChartHelpers adjusts them.
                var left = index * (columnParameter.stickWidth + columnParameter.stickInterval) + columnParameter.leftDefaultMargin + tl.X;
                var center = left + columnParameter.stickWidth / 2;
                left = center - width / 2;
                var right = center + width / 2;
                left = ChartHelpers.fix_delta_value(left);
                right = ChartHelpers.fix_delta_x_value(right);
                yTopData = ChartHelpers.fix_delta_value(yTopData);
                yLowData = ChartHelpers.fix_delta_value(yLowData);
                var top = new Point(left, yTopData);
                var low = new Point(right, yLowData);
                if (series.isFill)
                {
                    dc.DrawRectangle(series.pen.Brush, series.pen, new Rect(top, low));
                }
                else
                {
                    // Hollow candles are filled with the theme's F1 brush instead of being left
                    // transparent.
                    dc.DrawRectangle(Theme.Brushes[BrushKeys.F1], series.pen, new Rect(top, low));
                }
            }
            else
            {
                // Widths of one pixel or less are drawn as a line at the stick centre.
                var px = index * (columnParameter.stickWidth + columnParameter.stickInterval) + columnParameter.leftDefaultMargin + tl.X + columnParameter.stickWidth / 2;
                var top = new Point(px, yTopData);
                var low = new Point(px, yLowData);
                var points = ChartHelpers.FixStraightLinePoints(top, low, 1);
                dc.DrawLine(series.pen, points[0], points[1]);
            }
        }


        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }

        private double GetTimeRatio(ColumnPonit ppt, CandleColumnLineParameter paramter)
        {
            var index = paramter.axis_x.value_to_index(ppt.date_time);
            if (index == -1)
            {
                return double.NaN;
            }
            return (double)index / (paramter.axis_x.count - 1);
        }
    }
}
