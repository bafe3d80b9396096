/*
 * Draws one or more polylines into this visual, one per entry in listParameter, with x positions
 * taken from time or, in candle mode, from stick positions. For each parameter, DoPlot first
 * rebuilds a per-minute index of point times for the first trade time span, adding placeholder
 * points to the series as it goes. It then maps every point to a pixel through
 * GetPolylinePointToDrawingPoint and GetTimeRatio, which read that index from the shared
 * _sortedDic and _sortedKeysList fields. Those fields must therefore be rebuilt before any point
 * of the same parameter is converted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Privotec.Core;
using Privotec.Interface;
using Privotec.Util;
using Privotec.Interface.Axis;

namespace Privotec.BusinessModule
{
    public class AuctionPolyLineVisual : DrawingVisual, IPolyLineVisual, IPaintDrawingVisual
    {
        /// <summary>
        /// Maps each minute key to the exact times of the points in that minute; DoPlot rebuilds it
        /// per parameter and GetTimeRatio reads it.
        /// </summary>
        private SortedDictionary<DateTime, List<DateTime>> _sortedDic = new SortedDictionary<DateTime, List<DateTime>>();
        /// <summary>
        /// Holds the keys of _sortedDic in ascending order, so a binary search gives a minute's
        /// slot number on the x axis.
        /// </summary>
        private List<DateTime> _sortedKeysList; 

        public List<PolylineParameter> listParameter { get; set; } = new List<PolylineParameter>();

        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }

        /// <summary>
        /// 获取时间点的绘制项，每分钟中每个点的间距均要求等比
        /// </summary>
        /// <param name="polyLineDataSet"></param>
        /// <param name="tradeTimeSpans"></param>
        /// <param name="baseValue"></param>
        /// <returns></returns>
        private SortedDictionary<DateTime, List<DateTime>> GetAuctionMinutesCompleteSortedDic(PolyLineDataSet polyLineDataSet, TradeTimeSpanCollection tradeTimeSpans, double baseValue)
        {
            // Points are grouped by their minute with the seconds and their fractions removed, so
            // a point at 9:31:20.500 lands under the 9:31:00 key.
            var result = polyLineDataSet.points.GroupBy(k => k.XDateTime.AddTicks(-(k.XDateTime.Ticks % TimeSpan.TicksPerMinute))).ToDictionary(k => k.Key, k => k.Select(f => f.XDateTime).ToList());
            // Only the first trade time span is filled in. Every minute from its start to its
            // stop, both inclusive, that has no points gets an entry, so each minute of that span
            // owns a slot.
            if (tradeTimeSpans.Count > 0)
            {
                var vsp = tradeTimeSpans[0];
                for (DateTime dt = vsp.start; dt <= vsp.stop; dt = dt.AddMinutes(1))
                {
                    if (!result.ContainsKey(dt))
                    {
                        result.Add(dt, new List<DateTime>());
                        // If the opening minute has no data, it gets a point at baseValue, so the
                        // line has a start before any trade.
                        if (dt == vsp.start)
                        {
                            polyLineDataSet.points.Add(new PolyLinePoint(baseValue, dt));
                            result[dt].Add(dt);
                            continue;
                        }

                        // A later empty minute copies the Y value of the last point, in list
                        // order, that is timed before dt. Minutes the server clock has not reached
                        // yet stay as empty entries with no point.
                        var lastPoit = polyLineDataSet.points.LastOrDefault(f => f.XDateTime < dt);
                        if (lastPoit.XDateTime != DateTime.MinValue && DateTimeService.ServerTime > dt)
                        {
                            var generatePoint = new PolyLinePoint(lastPoit.YValue, dt);
                            polyLineDataSet.points.Add(generatePoint);
                            result[dt].Add(dt);
                        }
                    }

                }
            }
            // Inserted points were appended at the end of the list, so it is sorted by time again;
            // the series passed in is changed in place, and DoPlot then walks this new order.
            polyLineDataSet.points = polyLineDataSet.points.OrderBy(f => f.XDateTime).ToList();
            var sorted = new SortedDictionary<DateTime, List<DateTime>>(result);
            return sorted;
        }

        public void DoPlot()
        {
            var dc = this.RenderOpen();
            try
            {
                foreach (var param in listParameter)
                {

                    Rect dcRect = param.plot_area;
                    var tl = dcRect.TopLeft;
                    var width = dcRect.Width;
                    var height = dcRect.Height;
                    var series = param.series_data;
                    // The price at the middle of the y axis is used as the value of the
                    // placeholder point at the start of the span.
                    var baseValue = param.axis_y.ConvertRatioToPrice(0.5);

                    _sortedDic = GetAuctionMinutesCompleteSortedDic(series, param.axis_x.TradeTimeline, baseValue);
                    _sortedKeysList = _sortedDic.Keys.ToList();

                    // Each minute slot takes this fraction of the plot width; with an axis count
                    // of 31, each slot is 1/30 of the width.
                    double allCountRatio = 1d / (param.axis_x.count - 1);
                    PointCollection st = new PointCollection();

                    PolyLineSegment ps = new PolyLineSegment();
                    var line = new PathFigure()
                    {
                        IsClosed = false,
                        IsFilled = false
                    };

                    // index advances for every point, skipped ones included, so in candle mode
                    // each point keeps the stick position of its place in the list.
                    var index = -1;
                    foreach (var ppt in series.points)
                    {

                        index++;
                        if (ppt.XDateTime == DateTime.MinValue || double.IsNaN(ppt.YValue))
                        {
                            continue;
                        }
                        Point pt = GetPolylinePointToDrawingPoint(index, ppt, tl, width, height, param, allCountRatio);
                        // Points whose x falls outside the plot area to the left or right are
                        // dropped, unlike y, which the conversion clamps.
                        if (pt.X > tl.X + width || pt.X < tl.X)
                        {
                            continue;
                        }

                        // st only records the first visible point, which becomes the figure's
                        // start point; that point is also added to the segment.
                        if (st.Count == 0)
                        {
                            st.Add(pt);
                        }
                        ps.Points.Add(pt);
                    }

                    if (st.Count == 0)
                    {
                        // If nothing is visible this parameter is skipped and later parameters are
                        // still drawn.
                        continue;
                    } //大图添加所有点后都不在画布中 

                    line.StartPoint = st[0];
                    line.Segments = new PathSegmentCollection { ps };
                    var plGeometry = new PathGeometry()
                    {
                        Figures = new PathFigureCollection { line }
                    };
                    // Freezing makes the geometry read-only before it is handed to the drawing
                    // context.
                    plGeometry.Freeze();

                    dc.DrawGeometry(param.series_pen.Brush, param.series_pen, plGeometry);

                }
            }
            catch (Exception ex)
            {
                // A failure on any parameter stops drawing the rest, but closing the context still
                // commits what earlier parameters drew.
                LogHelper.Quote.LogError(ex.ToString());
                dc.Close();
                return;
            }

            dc.Close();
        }

        #region 计算绘图点
        private Point GetPolylinePointToDrawingPoint(int index,PolyLinePoint ppt, Point offset_point,
            double width, double height, PolylineParameter paramter, double allCountRatio)
        {
            double x;

            if (paramter.isCandle)
            {
                // Candle mode centres the point on its stick; for example, index 3, stickWidth 7,
                // stickInterval 3, leftDefaultMargin 5 and plot left 0 give 3*10+5+0+3 = 38.
                x = index * (paramter.stickWidth + paramter.stickInterval) + paramter.leftDefaultMargin + offset_point.X + (paramter.stickWidth - 1) / 2;
            }
            else
            {
                x = width * GetTimeRatio(ppt, allCountRatio) + offset_point.X;
            }
            
            // Ratios grow upward, so they are subtracted from 1 to give distances from the top.
            // Values outside the axis are then clamped to the top or bottom edge of the plot area.
            double y = height * (1 - paramter.axis_y.ConvertValueToRatio(ppt.YValue)) + offset_point.Y;
            if (y < paramter.plot_area.Top)
            {
                y = paramter.plot_area.Top;
            }
            else if (y > paramter.plot_area.Bottom)
            {
                y = paramter.plot_area.Bottom;
            }
            return new Point(x, y);
        }

        private double GetTimeRatio(PolyLinePoint ppt, double allCountRatio)
        {
            DateTime dt= ppt.XDateTime.AddTicks(-(ppt.XDateTime.Ticks % TimeSpan.TicksPerMinute));
            // The minute's position among the sorted keys is its slot number.
            var count =_sortedKeysList.BinarySearch(dt);
            double currentMinutesTotalPoints =1;
            double index=1;
            List<DateTime> list;
            _sortedDic.TryGetValue(dt, out list);
            if (list != null)
            {
                // Points within a minute are spread by their order. The third of four points gets
                // index 3 and adds 3/4 of a slot, so in slot 5 with allCountRatio 1/30 the ratio
                // is (5+0.75)/30. A lone point gets index 0 and sits at the start of its minute.
                // Duplicate times share the x of their first occurrence, because IndexOf returns
                // that one.
                index = list.IndexOf(ppt.XDateTime);
                index++;
                if (list.Count == 1)
                {
                    index = 0;
                }
                // An empty list, such as a minute not yet reached, keeps the divisor at 1 and so
                // avoids a division by zero.
                if (list.Count != 0)
                {
                    currentMinutesTotalPoints = list.Count;
                }
            }

            return allCountRatio * (count + index / currentMinutesTotalPoints);
        }

        #endregion

    }
}
