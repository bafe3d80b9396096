/*
 * Renders one or more line series into this visual, with an optional filled area under trend
 * series. DoPlot opens one render context and walks the points of each entry of listParameter.
 * Each point is converted into the entry's plot_area by polyline_point_to_drawing_point and passed
 * through CalculatePoint, which extends a StreamGeometry and collects the points used for the
 * fill. Candle charts place points by stick index and width; other charts place them by the x axis
 * ratio of the point's time.
 */
using System.Windows.Media;
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using Privotec.Interface;
using Privotec.Sdk;
using System;
using Privotec.Interface.Axis;
using Path = System.IO.Path;
using System.IO;
using Privotec.Util;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// 折線圖圖層
    /// </summary>
    public class PolyLineVisual : DrawingVisual, IPolyLineVisual
    {
        /// <summary>
        /// Each entry is a separate series with its own plot area, pen, axes and flags. The first
        /// entry's isTrend also decides whether fill points are collected and filled for every
        /// series.
        /// </summary>
        public List<PolylineParameter> listParameter { get; set; } = new List<PolylineParameter>();

        /// <summary>
        /// 將座標轉換為繪圖時相對應的Point
        /// </summary>
        /// <param name="index">資料index，用於決定在X軸上的位置</param>
        /// <param name="ppt">資料點，用於決定在X軸與Y軸上的位置</param>
        /// <param name="offset_point">左上角點的offset</param>
        /// <param name="width">圖的寬度</param>
        /// <param name="height">圖的高度</param>
        /// <param name="paramter">折線參數</param>
        public Point polyline_point_to_drawing_point(int index, PolyLinePoint ppt, Point offset_point,
            double width, double height, PolylineParameter paramter)
        {
            // Candle example: index 3, stickWidth 5, stickInterval 2, leftDefaultMargin 10 and
            // offset X 50 give 3*7+10+50+2 = 83. Otherwise, width 400 and a time ratio of 0.5 give
            // 200 plus offset X.
            double x = 0;
            if (paramter.isCandle)
            {
                x = index * (paramter.stickWidth + paramter.stickInterval) + paramter.leftDefaultMargin + offset_point.X + (paramter.stickWidth - 1) / 2;
            }
            else
            {
                x = width * GetTimeRatio(ppt, paramter) + offset_point.X;
            }

            // The axis ratio is inverted because screen Y grows downward: ratio 0.25 on height 200
            // puts the point 150 below the top of the area.
            double y = height * (1 - paramter.axis_y.ConvertValueToRatio(ppt.YValue)) + offset_point.Y;

            return new Point(x, y);
        }

        private double GetTimeRatio(PolyLinePoint ppt, PolylineParameter paramter)
        {
            // Divides the position that value_to_index returns for the time by count - 1, so the
            // first slot maps to 0 and the last to 1. For example, position 50 of 101 slots gives
            // 0.5.
            return paramter.axis_x.value_to_index(ppt.XDateTime) / (double)(paramter.axis_x.count - 1);
        }

        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }

        public void DoPlot()
        {
            // Everything drawn through this context replaces the visual's previous content once it
            // is closed, on both the normal path and the exception path.
            var drawing = RenderOpen();
            try
            {
                var fillBackgroundPoints = new List<Point>();
                foreach (var paramter in listParameter)
                {
                    if (paramter.isTrend && !paramter.isShowTrend)
                        continue;
                    var dcRect = paramter.plot_area;
                    var offset_point = dcRect.TopLeft;
                    var width = dcRect.Width;
                    var height = dcRect.Height;
                    var series = paramter.series_data;
                    if (series.points.Count == 0)
                        continue;

                    fillBackgroundPoints.Clear();

                    var geometry = new StreamGeometry();
                    var isfirst = true;
                    var isSingleData = series.points.Count == 1;

                    // Freezing makes the pen and its brush immutable, so later changes to this
                    // parameter's series_pen must assign a new pen rather than edit this one.
                    paramter.series_pen.Freeze();
                    paramter.series_pen.Brush.Freeze();

                    var IsSkipNaNPoint = paramter.IsSkipNaNPoint; //圖表線是否要跳過缺失值，直接連接計算
                    using (StreamGeometryContext sgc = geometry.Open())
                    {
                        int index = 0;
                        // Candle charts whose sticks are narrower than one pixel merge the points
                        // that fall into the same pixel column and draw only one point per column.
                        var isItemByK = paramter.isCandle && paramter.stickWidth > 0 && paramter.stickWidth < 1;
                        var lastIndex = -1;
                        PolyLinePoint lastItem = new PolyLinePoint();//優化線段繪製時重複遍歷點
                        foreach (var item in series.points)
                        {
                            // The index is 1-based and also counts points skipped for a MinValue
                            // time, so it stays tied to the point's position in series.points.
                            index++;
                            if (item.XDateTime == DateTime.MinValue)
                                continue;

                            // When NaN points are not skipped, the next valid point starts a new
                            // figure, which leaves a gap; otherwise the line joins across the
                            // missing values.
                            if (double.IsNaN(item.YValue))
                            {
                                //數值缺失時候的狀態
                                if (!IsSkipNaNPoint)
                                    isfirst = true;
                            }
                            else
                            {
                                // The last point of the series bypasses merging and is drawn
                                // directly.
                                if (isItemByK && index != series.points.Count)
                                {
                                    // Example: stickWidth 0.25 and margin 0 give column 0 for
                                    // indexes 1 to 3 and column 1 for index 4. When index 4
                                    // arrives, the point kept from index 3 is drawn for column 0.
                                    int currKIndex = (int)(index * paramter.stickWidth + paramter.leftDefaultMargin);
                                    if (lastIndex != -1 && currKIndex != lastIndex)
                                        CalculatePoint(lastItem, dcRect, drawing, paramter, fillBackgroundPoints, sgc, isSingleData, ref isfirst);
                                    lastIndex = currKIndex;
                                    lastItem = item;
                                } 
                                else
                                {
                                    if (!CalculatePoint(item, dcRect, drawing, paramter, fillBackgroundPoints, sgc, isSingleData, ref isfirst))
                                    {
                                        continue;
                                    }
                                }
                            }
                        }

                        sgc.Close();
                    }
                    geometry.Freeze();
                    // The figures are opened unfilled, so only the pen strokes the line, even
                    // though its brush is also passed as the fill.
                    drawing.DrawGeometry(paramter.series_pen.Brush, paramter.series_pen, geometry);

                    #region 繪製背景色區
                    if (listParameter[0].isTrend && fillBackgroundPoints.Count > 0)
                    {
                        var fillbrush = paramter.series_pen.Brush;

                        if (paramter.IsTrendLinearBrush)
                        {
                            LinearGradientBrush linearfillbrush = new LinearGradientBrush
                            {
                                StartPoint = new System.Windows.Point(0.5, 0),
                                EndPoint = new System.Windows.Point(0.5, 1),
                                Opacity = paramter.opacity
                            };
                            // The top stop gets alpha 255*opacity (0.5 gives 127) and the bottom
                            // stop alpha 0, fading downward. These assignments change the
                            // parameter's stored color and leave its alpha at 0 after each plot.
                            paramter.trendLinearBrushColor.A = (byte)(255 * paramter.opacity);
                            linearfillbrush.GradientStops.Add(new GradientStop { Offset = 0, Color = paramter.trendLinearBrushColor });
                            paramter.trendLinearBrushColor.A = 0;
                            linearfillbrush.GradientStops.Add(new GradientStop { Offset = 1, Color = paramter.trendLinearBrushColor });
                            linearfillbrush.Freeze();
                            fillbrush = linearfillbrush;
                        }
                        else
                        {
                            fillbrush = paramter.trendFillBrush;
                        }

                        var fillgeometry = new StreamGeometry();
                        using (StreamGeometryContext sgc = fillgeometry.Open())
                        {
                            // The outline follows this series' in-range points in the order they
                            // were collected.
                            var fillPointCount = fillBackgroundPoints.Count;
                            for (int i = 0; i < fillPointCount; i++)
                            {
                                if (i == 0)
                                {
                                    sgc.BeginFigure(fillBackgroundPoints[0], true, true);
                                    continue;
                                }
                                sgc.LineTo(fillBackgroundPoints[i], true, true);
                            }
                            // Closes the area by dropping to the bottom edge under the last and
                            // first points; the fill is skipped when no points were collected.
                            sgc.LineTo(new Point(fillBackgroundPoints.Last().X, (paramter.plot_area.Top + paramter.plot_area.Height)), true, false);
                            sgc.LineTo(new Point(fillBackgroundPoints.First().X, (paramter.plot_area.Top + paramter.plot_area.Height)), true, false);
                            sgc.LineTo(fillBackgroundPoints.First(), true, false);
                            sgc.Close();
                        }
                        fillgeometry.Freeze();
                        drawing.DrawGeometry(fillbrush, null, fillgeometry);
                    }
                    #endregion
                    fillBackgroundPoints.Clear();
                }
            }
            catch (Exception)
            {
                // Any exception stops plotting of the remaining series; whatever was drawn so far
                // is kept when the context closes.
                drawing.Close();
                return;
            }

            drawing.Close();
        }

        /// <summary>
        /// Radius of the dot drawn for a one-point series, whose figure alone would have no visible
        /// segment.
        /// </summary>
        private static readonly double S_SingleDataRadius = 1;

        /// <summary>
        /// Converts one point, records it for the fill when the first entry is a trend, and extends
        /// the line. A point whose X lies outside the plot area returns false and leaves isfirst
        /// unchanged, so the line runs from the previous in-range point to the next one.
        /// </summary>
        private bool CalculatePoint(PolyLinePoint currPoint, 
            Rect dcRect, 
            DrawingContext dc, 
            PolylineParameter paramter,
            List<Point> fillBackgroundPoints,
            StreamGeometryContext sgc,
            bool isSingleData,
            ref bool isfirst)
        {
            var offset_point = dcRect.TopLeft;
            var width = dcRect.Width;
            var height = dcRect.Height;
            Point pt = polyline_point_to_drawing_point(currPoint.XIndex, currPoint, offset_point, width, height, paramter);
            if (pt.X > offset_point.X + width || pt.X < offset_point.X)
                return false;

            if (listParameter[0].isTrend)
                fillBackgroundPoints.Add(pt);

            if (isfirst)
            {
                isfirst = false;
                sgc.BeginFigure(pt, false, false);
                if (isSingleData)
                    dc.DrawEllipse(paramter.series_pen.Brush, paramter.series_pen, pt, S_SingleDataRadius, S_SingleDataRadius);
                return true;
            }
            else
                sgc.LineTo(pt, true, true);
            return true;
        }
    }
}
