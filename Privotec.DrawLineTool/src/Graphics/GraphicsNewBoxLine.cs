/*
 * Draws a box-shaped drawing line on a price chart, with a caption that counts the candles or
 * measures the time span the box covers. On the main chart the caption also reports the high, low,
 * amplitude and average price over that span. The box is held as four edge coordinates in screen
 * units: TargetRectangle normalizes them for drawing and hit testing, and KeyPoints mirrors them
 * as a left-top and right-bottom pair that ReloadKeyPointsList writes and ReSetKeyPoints reads
 * back. On the main chart, Draw converts the box's left and right x to data indexes, gathers
 * statistics from the cached candle or trend data, and moves the top and bottom edges to the y of
 * the range's high and low, so those edges change on every draw. Handle moves and whole drags edit
 * the edge fields and then rebuild the key points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Privotec.Core;
using Privotec.DrawLineTool.Model;
using Privotec.DrawLineTool.Util;
using Privotec.DrawLineTool.Graphics;
using System.Collections.Generic;
using Privotec.DrawLineTool.UI;
using Privotec.DrawLineTool;
using Privotec.Core;
using Drawing.Abstraction.Interface;

namespace Privotec.DrawLineTool.Graphics
{
    /// <summary>
    /// 箱体线
    /// </summary>
    class GraphicsNewBoxLine : GraphicsBase
    {
        /// <summary>
        /// Normalizes the four edges so the width and height are never negative, whichever way the
        /// box was dragged. For example, left 300 and right 100 give left 100 and width 200. Draw
        /// and Contains use this instead of the raw edges.
        /// </summary>
        public Rect TargetRectangle
        {
            get
            {
                double left;
                double width;
                double top;
                double height;
                if (_rectangleLeft <= _rectangleRight)
                {
                    left = _rectangleLeft;
                    width = _rectangleRight - _rectangleLeft;
                }
                else
                {
                    left = _rectangleRight;
                    width = _rectangleLeft - _rectangleRight;
                }
                if (_rectangleTop <= _rectangleBottom)
                {
                    top = _rectangleTop;
                    height = _rectangleBottom - _rectangleTop;
                }
                else
                {
                    top = _rectangleBottom;
                    height = _rectangleTop - _rectangleBottom;
                }
                return new Rect(left, top, width, height);
            }
        }

        #region Fields
        /// <summary>
        /// Reused by Contains on each unselected hit test: its Rect is set to TargetRectangle just
        /// before the stroke test, so no new geometry is made per call.
        /// </summary>
        private RectangleGeometry _newBoxGeometry = new RectangleGeometry();
        /// <summary>
        /// The four edges are screen coordinates and may be in either order; left can exceed right
        /// and top can exceed bottom after a handle drag.
        /// </summary>
        private double _rectangleLeft;
        private double _rectangleTop;
        private double _rectangleRight;
        private double _rectangleBottom;
        /// <summary>
        /// Left-top and right-bottom corners as stored in KeyPoints; Contains also reads _lineStart
        /// to tell whether the box has been placed.
        /// </summary>
        Point _lineStart;
        Point _lineEnd;

        #endregion

        #region Properties

        public override int ID { get; } = (int)ToolType.NewBoxLine;

        public override string Name { get; } = "箱体线";

        #endregion

        #region Constructors

        /// <summary>
        /// Starts with all edges at zero, which leaves _lineStart at the origin, so Contains
        /// reports no hit until the edges are set through key points or handles.
        /// </summary>
        public GraphicsNewBoxLine()
            : this(0, 0, 0, 0)
        {
        }

        /// <summary>
        /// Edges are taken as given, in any order; TargetRectangle sorts them out when drawing.
        /// </summary>
        public GraphicsNewBoxLine(double left, double top, double right, double bottom)
            : base()
        {
            _rectangleLeft = left;
            _rectangleTop = top;
            _rectangleRight = right;
            _rectangleBottom = bottom;

            // These start at the vertical middle of the left and right edges (top 100 and bottom
            // 200 give y = 150); ReloadKeyPointsList below sets them to the corners.
            _lineStart = new Point(left, top + (bottom - top) / 2);
            _lineEnd = new Point(right, top + (bottom - top) / 2);

            // Runs before the styling is applied, so KeyPoints already holds the two corners when
            // construction ends.
            ReloadKeyPointsList();
            // Line and background styling are copied from the shared default properties for this
            // tool.
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.NewBoxLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.NewBoxLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.NewBoxLine.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.NewBoxLine.DashLineType;
            BackgroundBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.NewBoxLine.BackgroundBrushKey;
            BackgroundOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.NewBoxLine.BackgroundOpacity;
            BackgroundVisible = NewLinePropertyManger.NewDrawlineDefaultProperty.NewBoxLine.BackgroundVisible;
        }

        #endregion



        #region Public Methods
        //绘制
        public override void Draw(DrawingContext drawingContext)
        {
            // Plot area in screen units; it is used both to skip boxes lying outside it
            // horizontally and to keep the caption within its vertical bounds.
            Rect viewPortRect = ChartFunction.PlotAreaData().GetPlotArea();

            #region 判断是否超出绘图范围
            // l and r are the left and right x whatever the drag direction; they are used for the
            // range lookup and to place the caption at the box's left.
            double l = _rectangleLeft;
            double r = _rectangleRight;

            if (_rectangleLeft > _rectangleRight)
            {
                l = _rectangleRight;
                r = _rectangleLeft;
            }
            // Returns before drawing anything, base.Draw included, when the box lies wholly left
            // or right of the plot area; a box straddling either side is still drawn.
            if (l > viewPortRect.Right || r < viewPortRect.Left)
            {
                return;
            }
            #endregion

            Shareable = true;

            // Format string from the chart used for the average price only; high and low prices
            // use the default ToString.
            string digit = ChartFunction.GetDigit();
            Brush backgroundBrush = null;
            // A null brush makes DrawRectangle draw the outline only.
            if (BackgroundVisible)
            {
                backgroundBrush = _backgroundBrush;
            }
            StringBuilder PriceSpan = new StringBuilder();//统计类型为价格
            // IsCandle selects between the candle view, where the caption counts candles, and the
            // intraday view below, where it shows a time span.
            if (ChartFunction.IsCandle())//K线图
            {
                // Box width in pixels divided by the pixel step per candle (gap plus body width),
                // rounded to the nearest whole number, plus one for the candle at the starting
                // edge. Width 100 and step 10 give (int)(10 + 0.5) + 1 = 11.
                double xw = Math.Abs(_rectangleRight - _rectangleLeft);

                double tmpStickArea = ChartFunction.GetStickInterval() + ChartFunction.GetStickWidth();
                int KLineCount = (int)(xw / tmpStickArea + 0.5) + 1;

                PriceSpan.Append("K线数：" + KLineCount.ToString());

                // Statistics and snapping run only on the main chart; on a sub chart the caption
                // holds the candle count alone.
                if (ChartFunction.IsDeputyChart == false)//非副图（才可以自动吸附
                {
                    var list = ChartFunction.DataProvider.CandleDataCollection.GetAllCandleCacheData();
                    if (list != null)
                    {
                        // Keys of the sorted candle cache in time order, so an index into this
                        // list matches the indexes GetStockCandleData walks.
                        List<DateTime> datetime = list.Keys.ToList<DateTime>();

                        // Reference for GetPointIndex: the time and x of chart index 0, from which
                        // each box edge is turned into a cache index by counting candle steps.
                        DateTime firstTime = ChartFunction.GetDateTimeByIndex(0);
                        double firstPtX = ChartFunction.GetMouseXByIndex(0);
                        double singlekLineSpace = GetSingleKLineSpace();
                        int leftIndex = GetPointIndex(l, datetime, firstTime, firstPtX, singlekLineSpace);
                        int rightIndex = GetPointIndex(r, datetime, firstTime, firstPtX, singlekLineSpace);
                        // Statistics are skipped when either edge maps to a negative index, for
                        // example when the box reaches left of the first cached candle.
                        if (leftIndex > -1 && rightIndex > -1)
                        {
                            // false selects the candle cache in GetIntervalStatisticData.
                            var res = GetIntervalStatisticData(false, leftIndex, rightIndex);
                            if (res != null)
                            {
                                PriceSpan.Append(" 最高价/最低价：");
                                // NaN values show as "--"; the amplitude is a percentage with two
                                // decimals.
                                PriceSpan.Append(double.IsNaN(res.HighPrice) ? "--" : res.HighPrice.ToString());
                                PriceSpan.Append('/');

                                PriceSpan.Append(double.IsNaN(res.LowPrice) ? "--" : res.LowPrice.ToString());
                                PriceSpan.Append(" 振幅：");

                                PriceSpan.Append(double.IsNaN(res.Amplitude) ? "--" : res.Amplitude.ToString("F2"));
                                PriceSpan.Append('%');

                                PriceSpan.Append(" 均价：");

                                PriceSpan.Append(double.IsNaN(res.AveragePrice) ? "--" : res.AveragePrice.ToString(digit));

                                double value;
                                //自动吸附
                                ChartFunction.GetMouseYbyYValue(res.HighPrice, out value);
                                if (double.IsNaN(value) == false)
                                {
                                    _rectangleTop = value;
                                }
                                ChartFunction.GetMouseYbyYValue(res.LowPrice, out value);
                                if (double.IsNaN(value) == false)
                                {
                                    _rectangleBottom = value;
                                }
                            }
                        }
                    }
                }
            }
            else//分时图
            {
                // In the intraday view the box edges are converted straight to times, and the
                // caption shows the span between them.
                DateTime start = ChartFunction.DataProvider.CurDataCollection.XAxisDataHandler.GetDatetimeByMouseX(l);
                DateTime end = ChartFunction.DataProvider.CurDataCollection.XAxisDataHandler.GetDatetimeByMouseX(r);

                TimeSpan ts = end.Subtract(start);
                int tsDay = ts.Days;
                int tsHour = ts.Hours;
                int tsMinutes = ts.Minutes;
                int tsSerconds = ts.Seconds;
                // One minute is added to the displayed minutes, and only components above zero are
                // shown. A span of 2 hours 5 minutes therefore reads as 2小时6分, and a span under a
                // minute still shows 1分.
                tsMinutes = tsMinutes + 1;
                if (tsDay > 0)
                {
                    PriceSpan.Append(tsDay.ToString() + "天");
                }
                if (tsHour > 0)
                {
                    PriceSpan.Append(tsHour.ToString() + "小时");
                }
                if (tsMinutes > 0)
                {
                    PriceSpan.Append(tsMinutes.ToString() + "分");
                }
                if (tsSerconds > 0)
                {
                    PriceSpan.Append(tsSerconds.ToString() + "秒");
                }
                if (ChartFunction.IsDeputyChart == false)//非副图（才可以自动吸附
                {
                    // The times are turned back into chart indexes and are not checked here;
                    // GetStockTrendData clamps a negative start to 0.
                    int startIndex = ChartFunction.GetIndexByDatetime(start);
                    int endIndex = ChartFunction.GetIndexByDatetime(end);

                    // true selects the trend cache, which may be null, in which case no statistics
                    // are appended.
                    var res = GetIntervalStatisticData(true, startIndex, endIndex);
                    if (res != null)
                    {
                        PriceSpan.Append(" 最高价/最低价：");

                        PriceSpan.Append(double.IsNaN(res.HighPrice) ? "--" : res.HighPrice.ToString());
                        PriceSpan.Append('/');

                        PriceSpan.Append(double.IsNaN(res.LowPrice) ? "--" : res.LowPrice.ToString());
                        PriceSpan.Append(" 振幅：");

                        PriceSpan.Append(double.IsNaN(res.Amplitude) ? "--" : res.Amplitude.ToString("F2"));
                        PriceSpan.Append('%');

                        PriceSpan.Append(" 均价：");
                        PriceSpan.Append(double.IsNaN(res.AveragePrice) ? "--" : res.AveragePrice.ToString(digit));

                        double value;
                        //自动吸附
                        ChartFunction.GetMouseYbyYValue(res.HighPrice, out value);
                        if (double.IsNaN(value) == false)
                        {
                            _rectangleTop = value;
                        }
                        ChartFunction.GetMouseYbyYValue(res.LowPrice, out value);
                        if (double.IsNaN(value) == false)
                        {
                            _rectangleBottom = value;
                        }
                    }
                }
            }

            // Draw the box
            drawingContext.DrawRectangle(backgroundBrush, _linePen, TargetRectangle);
            // The caption uses the theme's F1 brush and small font; its measured size drives the
            // placement below.
            var formattedText = DrawLineChartHelpers.GetFormattedText(PriceSpan.ToString(), Theme.Brushes[BrushKeys.F1], Theme.Fonts[FontKeys.Small]);
            //显示提示信息
            double yPtTextInfo = _rectangleBottom + 8;
            // The caption goes 8 pixels below the bottom edge. If it plus an 8-pixel margin would
            // pass the plot area's bottom, it moves above the top edge; if that rises past the
            // plot area's top, it goes inside the box just above the bottom edge. With bottom 500,
            // text height 14 and plot bottom 510, 508 + 14 + 8 = 530 exceeds 510, so y becomes top
            // − 22.
            double rightBoundary = viewPortRect.Bottom;
            if (yPtTextInfo + formattedText.Height + 8 > rightBoundary)
            {
                yPtTextInfo = _rectangleTop - formattedText.Height - 8;
                if (yPtTextInfo < viewPortRect.Top)
                {
                    yPtTextInfo = _rectangleBottom - formattedText.Height - 8;
                }
            }
            // The caption starts 3 pixels right of the box's left edge; the backing rectangle pads
            // it by 3 on each side, 1 above and 2 below.
            var xPtTextInfo = l + 3;
            Point textPoint = new Point(xPtTextInfo, yPtTextInfo);
            Rect rect = new Rect(new Point(textPoint.X - 3, textPoint.Y - 1),
                   new Point(textPoint.X + formattedText.Width + 3, textPoint.Y + formattedText.Height + 2));
            // The backing is filled with the line brush and has no outline, so the caption sits on
            // a tag in the line colour.
            drawingContext.DrawRoundedRectangle(_lineBrush, null, rect, 2, 2);
            drawingContext.DrawText(formattedText, textPoint);

            //设置关键点
            if (SettingKeyPoints)
            {
                // Labels 1 and 2 are drawn at fixed offsets near the left-top and right-bottom
                // corners, matching the handle numbers MoveHandleTo uses.
                DrawKeyPointIndex(drawingContext, 1, new Point(_rectangleLeft - 18, _rectangleTop + 10), _lineBrush);
                DrawKeyPointIndex(drawingContext, 2, new Point(_rectangleRight - 5, _rectangleBottom - 30), _lineBrush);
            }
            // Called after the box and caption, so anything the base class draws lies over them.
            base.Draw(drawingContext);
        }

        public override int HandleCount
        {
            get
            {
                // Two handles, numbered 1 and 2; GetHandleCursor and MoveHandleTo also accept 5,
                // which is not counted here.
                return 2;
            }
        }

        //获取端点
        public override AnchorPointModel GetHandle(int handleNumber)
        {
            // Any number other than 1 or 2 falls back to the raw left-top corner.
            double xPt = _rectangleLeft;
            double yPt = _rectangleTop;
            //左端点
            if (handleNumber.Equals(1))
            {
                xPt = _rectangleLeft;
                // Both handles sit at the vertical middle of their edge; top 100 and bottom 200
                // put them at y 150.
                yPt = _rectangleTop + (_rectangleBottom - _rectangleTop) / 2;
            }
            //右端点
            else if (handleNumber.Equals(2))
            {
                xPt = _rectangleRight;
                yPt = _rectangleTop + (_rectangleBottom - _rectangleTop) / 2;
            }
            AnchorPoint.Point = new Point(xPt, yPt);
            return AnchorPoint;
        }

        //获取端点鼠标样式
        public override Cursor GetHandleCursor(int handleNumber)
        {
            // Handles 1, 2 and 5 show the horizontal resize cursor; any other number gets the
            // default cursor.
            if (handleNumber == 1 || handleNumber == 2 || handleNumber == 5)
            {
                return Cursors.SizeWE;
            }
            else
            {
                return HelperFunctions.DefaultCursor;
            }
        }

        public override bool Contains(Point point)
        {
            //不渲染
            if (_lineStart.X == 0 && _lineStart.Y == 0)
            {
                // A box whose left-top corner is at the origin, such as one made by the default
                // constructor and not yet placed, is never hit.
                return false;
            }

            // Once the box is selected, any point inside it hits, so it can be dragged from its
            // interior; otherwise only points within the hit-test pen's width of the outline
            // count.
            if (IsSelected)
            {
                return TargetRectangle.Contains(point);
            }
            else
            {
                _newBoxGeometry.Rect = TargetRectangle;
                return _newBoxGeometry.StrokeContains(_hitTestPen, point);
            }
        }

        //移动端点
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // FixMousePoint adjusts the point before use, so handle moves follow the same
            // correction as other drawing points.
            point = FixMousePoint(point, true);
            // Handle 1 moves the left-top corner, and handles 2 and 5 both move the right-bottom
            // corner. Both coordinates change, even though GetHandle places the handles at edge
            // midpoints. The edges may cross, which TargetRectangle absorbs.
            switch (handleNumber)
            {
                //左上角
                case 1:
                    _rectangleLeft = point.X;
                    _rectangleTop = point.Y;
                    break;
                //右下角
                case 2:
                    _rectangleRight = point.X;
                    _rectangleBottom = point.Y;
                    break;
                        //中点
                case 5:
                    _rectangleRight = point.X;
                    _rectangleBottom = point.Y;
                    break;
            }
            // Rebuilds the key points so the saved corners follow the moved edges.
            ReloadKeyPointsList();
        }

        //拖动整体线段
        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            // If either x edge cannot move by deltaX, the whole drag is dropped, vertical part
            // included.
            if (!CanMove(new List<double> { _rectangleLeft, _rectangleRight }, deltaX, true))
            {
                return;
            }
            // Only a selected box moves; all four edges shift together, so its size is kept.
            if (IsSelected)
            {
                _rectangleLeft += deltaX;
                _rectangleRight += deltaX;
                _rectangleTop += deltaY;
                _rectangleBottom += deltaY;
                ReloadKeyPointsList();
            }
        }

        /// <summary>
        /// KeyPoints always holds exactly two points after this runs: the left-top and
        /// right-bottom corners, in that order, as ReSetKeyPoints reads them back.
        /// </summary>
        public override void ReloadKeyPointsList()
        {
            KeyPoints.Clear();
            double xPt1 = _rectangleLeft;
            double yPt1 = _rectangleTop;
            // _lineStart and _lineEnd are refreshed along with the list, which is what lets
            // Contains see a placed box.
            _lineStart = new Point(xPt1, yPt1);

            double xPt2 = _rectangleRight;
            double yPt2 = _rectangleBottom;
            _lineEnd = new Point(xPt2, yPt2);

            KeyPoints.Add(_lineStart);
            KeyPoints.Add(_lineEnd);
        }

        //导入数据时需要重新设置一下关键点
        //回放中鼠标拖移时需调整关键点的值
        public override bool ReSetKeyPoints()
        {
            // With one key point, only the left-top corner comes from the list; the right-bottom
            // corner keeps the current _lineEnd.
            if (KeyPoints.Count == 1)
            {
                _lineStart = KeyPoints[0];

                //跨周期切换
                if (IsCrossPeriodLine && _lineEnd.X != -1 && _lineEnd.Y != -1)
                {
                    // For a cross-period line, the kept right-bottom corner is refitted through
                    // FixMousePoint unless either coordinate is -1.
                    _lineEnd = FixMousePoint(_lineEnd, true);
                }

                _rectangleLeft = _lineStart.X;
                _rectangleTop = _lineStart.Y;
                _rectangleRight = _lineEnd.X;
                _rectangleBottom = _lineEnd.Y;
                // Rebuilds the list so it ends with two points again.
                ReloadKeyPointsList();
                return true;
            }
            else if (KeyPoints.Count == 2)
            {
                // With two key points, the stored points become the corners directly and are not
                // rebuilt here. The first point is the left-top corner and the
                // second is the right-bottom corner.
                _lineStart = KeyPoints[0];
                _lineEnd = KeyPoints[1];
                _rectangleLeft = _lineStart.X;
                _rectangleTop = _lineStart.Y;
                _rectangleRight = _lineEnd.X;
                _rectangleBottom = _lineEnd.Y;
                return true;
            }
            // Any other count leaves the box unchanged and returns false.
            return false;
        }
        #endregion

        /// <summary>
        /// Converts a screen x to a cache index by stepping from a reference candle. referenceIndex
        /// is firstTime's position in the sorted times, and each kLineSpace pixels left of firstPtX
        /// is one index lower. With firstPtX 500, x 435 and spacing 10, (500 − 435) / 10 = 6.5
        /// truncates to 6, giving referenceIndex − 6. An x right of firstPtX gives a negative count
        /// and so a higher index. If firstTime is absent, BinarySearch returns a negative
        /// complement and the result shifts with it.
        /// </summary>
        private int GetPointIndex(double x, List<DateTime> allDateTimes, DateTime firstTime, double firstPtX, double kLineSpace)
        {
            int referenceIndex = allDateTimes.BinarySearch(firstTime);
            int count = (int)((firstPtX - x) / kLineSpace);
            return referenceIndex - count;//由Right向左推得，滚动杆在Right时，更新leftpt的索引值
        }

        #region stock hq
        //获取区段内的价格统计信息
        NewBoxLineDataModel GetIntervalStatisticData(bool isTrend, int leftIndex, int rightIndex)
        {
            // The trend cache may be null, which gives null and no statistics; the candle path
            // relies on the caller having checked its cache for null, as Draw does.
            if (isTrend)
            {
                //鼠标滑动太快，线程无法及时跟上绘制
                var arrHqData = ChartFunction.DataProvider.TrendDataCollection.GetCachedTrendRepliedData();
                if (arrHqData == null)
                {
                    return null;
                }
                else
                {
                    return GetStockTrendData(arrHqData, leftIndex, rightIndex);
                }
            }
            else
            {
                var list = ChartFunction.DataProvider.CandleDataCollection.GetAllCandleCacheData();
                return GetStockCandleData(list, leftIndex, rightIndex);
            }
        }

        /// <summary>
        /// 计算统计股票数据
        /// </summary>
        /// <param name="cachedData">缓存数据</param>
        /// <param name="startIndex">起始实际索引</param>
        /// <param name="endIndex">终止实际索引</param>
        /// <returns></returns>
        NewBoxLineDataModel GetStockTrendData(List<TrendReplyDataItem> cachedData, int startIndex, int endIndex)
        {
            // High and low start as NaN, so the first non-NaN price seeds both; the model returned
            // early for an empty cache carries no computed values.
            NewBoxLineDataModel model = new NewBoxLineDataModel();
            double highPrice = double.NaN;
            double lowPrice = double.NaN;

            // A negative start is clamped to 0, and a start or an end past the cache is clamped
            // to the last item. If the end is still below the start, the loop does nothing, and
            // the high, low and start price remain NaN.
            if (startIndex < 0)
            {
                startIndex = 0;
            }
            if (cachedData.Count <= 0)
            {
                return model;
            }
            if (cachedData.Count > 0)
            {
                if (endIndex >= cachedData.Count)
                {
                    endIndex = cachedData.Count - 1;
                }
                if (startIndex >= cachedData.Count)
                {
                    startIndex = cachedData.Count - 1;
                }
            }

            FieldValue volumeField;
            double tempVolume;
            FieldValue amountField;
            double tempTurnOver;

            for (int i = startIndex; i <= endIndex; i++)
            {
                if (i < cachedData.Count)
                {
                    FieldValue price;
                    // Each point's latest price widens the high and low, with NaN prices skipped
                    // there. The start price is taken from the start point even if it is NaN,
                    // which makes the amplitude NaN.
                    cachedData[i].field_values.TryGetValue(QuoteFields.Latest, out price);
                    double tempPrice = price.ValueAsDouble();
                    if (double.IsNaN(tempPrice) == false)
                    {
                        highPrice = double.IsNaN(highPrice) == true ? tempPrice : Math.Max(tempPrice, highPrice);
                        lowPrice = double.IsNaN(lowPrice) == true ? tempPrice : Math.Min(tempPrice, lowPrice);
                    }
                    if (i == startIndex)
                    {
                        model.StartPrice = tempPrice;
                    }
                }
            }

            //平均价：股票是区段成交额/区段成交量 [到最后一根要用成交均价（10仓)
            TrendReplyDataItem endTendrendInfo = cachedData[endIndex];
            // Volume and amount are read at the end point and, below, at the start point. Their
            // difference is taken as the volume and amount traded across the range, so these
            // fields are treated as running totals.
            endTendrendInfo.field_values.TryGetValue(QuoteFields.TransactionVolume, out volumeField);//成交量
            tempVolume = volumeField.ValueAsDouble();
            endTendrendInfo.field_values.TryGetValue(QuoteFields.TransactionAmount, out amountField);//成交额
            tempTurnOver = amountField.ValueAsDouble();

            // An average price is computed only for markets where IsHomeFutures holds and for the
            // four Shanghai and Shenzhen stock markets; others get NaN.
            if (MarketHelper.IsHomeFutures(ChartFunction.CurrentSecurity.Market) ||
                ChartFunction.CurrentSecurity.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShanghaiStockB, Markets.ShenzhenStockA, Markets.ShenzhenStockB))
            {
                double tradeUnit = DrawlineManager.GetInstance().GetTradeUnit(ChartFunction.CurrentSecurity);
                // When the range starts at the first point or covers one point, the end totals are
                // used alone; otherwise the start totals are subtracted. End volume 5000 and
                // amount 50000 with start 3000 and 29000 give 21000 / 2000 = 10.5. IsHomeFutures
                // markets then divide by the trade unit. A volume difference of zero or less gives
                // NaN.
                if (startIndex == 0 || startIndex == endIndex)//只有一个柱子或起点为全部鞭子时，计算均价
                {
                    if (MarketHelper.IsHomeFutures(ChartFunction.CurrentSecurity.Market))
                    {
                        model.AveragePrice = (tempVolume > 0) ? tempTurnOver / tempVolume / tradeUnit : double.NaN;
                    }
                    else
                    {
                        model.AveragePrice = (tempVolume > 0) ? tempTurnOver / tempVolume : double.NaN;
                    }
                }
                else
                {
                    TrendReplyDataItem startTendrendInfo = cachedData[startIndex];
                    startTendrendInfo.field_values.TryGetValue(QuoteFields.TransactionVolume, out volumeField);//成交量
                    double tempStartVolume = volumeField.ValueAsDouble();
                    startTendrendInfo.field_values.TryGetValue(QuoteFields.TransactionAmount, out amountField);//成交额
                    double tempStartTurnOver = amountField.ValueAsDouble();

                    if (MarketHelper.IsHomeFutures(ChartFunction.CurrentSecurity.Market))
                    {
                        model.AveragePrice = ((tempVolume - tempStartVolume) > 0) ? (tempTurnOver - tempStartTurnOver) / (tempVolume - tempStartVolume) / tradeUnit : double.NaN;
                    }
                    else
                    {
                        model.AveragePrice = ((tempVolume - tempStartVolume) > 0) ? (tempTurnOver - tempStartTurnOver) / (tempVolume - tempStartVolume) : double.NaN;
                    }
                }
            }
            else
            {
                model.AveragePrice = double.NaN;
            }

            model.HighPrice = highPrice;
            model.LowPrice = lowPrice;

            // Amplitude is the high-low range as a percentage of the start price: high 10.5, low
            // 10 and start 10 give 5. A start price that is zero, negative or NaN gives NaN.
            if (model.StartPrice > 0)
            {
                model.Amplitude = (model.HighPrice - model.LowPrice) / model.StartPrice * 100;
            }
            else
            {
                model.Amplitude = double.NaN;
            }
            return model;
        }

        //计算统计股票数据
        NewBoxLineDataModel GetStockCandleData(SortedDictionary<DateTime, Dictionary<Field, FieldValue>> cachedData, int startIndex, int endIndex)
        {
            // Keys of the sorted cache, so index i is the i-th candle in time order, the same
            // order GetPointIndex counts in.
            List<DateTime> datetime = cachedData.Keys.ToList<DateTime>();
            NewBoxLineDataModel model = new NewBoxLineDataModel();
            double tempVolume = 0;
            double tempTurnOver = 0;
            double highPrice = double.NaN;
            double lowPrice = double.NaN;
            double upCount = 0;
            double downCount = 0;
            double flatCount = 0;

            // A negative start is clamped to 0, and an end past the cache to the last candle; a
            // start past the cache makes the loop skip every index.
            if (startIndex < 0)
            {
                startIndex = 0;
            }
            if (datetime.Count <= 0)
            {
                return model;
            }
            if (datetime.Count > 0)
            {
                if (endIndex >= datetime.Count)
                {
                    endIndex = datetime.Count - 1;
                }
            }

            for (int i = startIndex; i <= endIndex; i++)
            {
                if (i < datetime.Count)
                {
                    DateTime curDate = datetime[i];
                    if (cachedData.ContainsKey(curDate))
                    {
                        var tempInfo = cachedData[curDate];
                        //高低开收
                        double tempHighPrice = tempInfo[QuoteFields.High].ValueAsDouble();
                        double tempLowPrice = tempInfo[QuoteFields.Low].ValueAsDouble();
                        double tempOpenPrice = tempInfo[QuoteFields.Open].ValueAsDouble();
                        double tempClosePrice = tempInfo[QuoteFields.Close].ValueAsDouble();
                        //成交量、成交金额
                        double candletempVolume = double.NaN;
                        double candletempTurnOver = double.NaN;
                        if (tempInfo.ContainsKey(QuoteFields.TransactionVolume))
                        {
                            candletempVolume = tempInfo[QuoteFields.TransactionVolume].ValueAsDouble();
                        }
                        if (tempInfo.ContainsKey(QuoteFields.TransactionAmount))
                        {
                            candletempTurnOver = tempInfo[QuoteFields.TransactionAmount].ValueAsDouble();
                        }

                        // High and low come from each candle's own high and low fields, and are
                        // updated only when both are numbers.
                        if (!double.IsNaN(tempHighPrice) && !double.IsNaN(tempLowPrice))
                        {
                            highPrice = double.IsNaN(highPrice) == true ? tempHighPrice : Math.Max(tempHighPrice, highPrice);
                            lowPrice = double.IsNaN(lowPrice) == true ? tempLowPrice : Math.Min(tempLowPrice, lowPrice);
                        }
                        if (tempClosePrice.Equals(tempOpenPrice))
                        {
                            flatCount++;
                        }
                        else if (tempClosePrice > tempOpenPrice)
                        {
                            upCount++;
                        }
                        else
                        {
                            downCount++;
                        }

                        // Volume and amount are summed per candle, skipping NaN, whereas the trend
                        // path takes differences of totals.
                        if (!double.IsNaN(candletempVolume))
                        {
                            tempVolume += candletempVolume;
                        }
                        if (!double.IsNaN(candletempTurnOver))
                        {
                            tempTurnOver += candletempTurnOver;
                        }

                        // The start price is the close of the candle before the range. For the
                        // first cached candle it is the PrevClose field, or the open when that
                        // field is absent.
                        if (i == startIndex)
                        {
                            if (i > 0)//非第一根K线
                            {
                                DateTime lastDate = datetime[i - 1];
                                if (cachedData.ContainsKey(lastDate))
                                {
                                    Dictionary<Field, FieldValue> lastInfo = cachedData[lastDate];
                                    model.StartPrice = lastInfo[QuoteFields.Close].ValueAsDouble();
                                }
                                else
                                {
                                    model.StartPrice = tempClosePrice;
                                }
                            }
                            else//第一根K线
                            {
                                if (tempInfo.ContainsKey(QuoteFields.PrevClose))
                                {
                                    double PrevClosePrice = tempInfo[QuoteFields.PrevClose].ValueAsDouble();
                                    model.StartPrice = PrevClosePrice;
                                }
                                else
                                {
                                    model.StartPrice = tempOpenPrice;
                                }
                            }
                        }
                    }
                }
            }

            //平均价：股票是成交额/成交量
            if (MarketHelper.IsHomeFutures(ChartFunction.CurrentSecurity.Market))
            {
                // Average price is total amount over total volume: candles with volumes 100 and
                // 300 and amounts 1000 and 3300 give 4300 / 400 = 10.75. IsHomeFutures markets
                // divide further by the trade unit, the four Shanghai and Shenzhen stock markets
                // use the plain ratio, and others get NaN. Zero volume gives NaN.
                double tradeUnit = DrawlineManager.GetInstance().GetTradeUnit(ChartFunction.CurrentSecurity);
                model.AveragePrice = (tempVolume > 0) ? tempTurnOver / tempVolume / tradeUnit : double.NaN;
            }
            else if (ChartFunction.CurrentSecurity.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShanghaiStockB, Markets.ShenzhenStockA, Markets.ShenzhenStockB))
            {
                model.AveragePrice = (tempVolume > 0) ? tempTurnOver / tempVolume : double.NaN;
            }
            else
            {
                model.AveragePrice = double.NaN;
            }

            model.HighPrice = highPrice;
            model.LowPrice = lowPrice;

            // Same amplitude rule as the trend path: the range as a percentage of the start price,
            // or NaN unless the start price is positive.
            if (model.StartPrice > 0)
            {
                model.Amplitude = (model.HighPrice - model.LowPrice) / model.StartPrice * 100;
            }
            else
            {
                model.Amplitude = double.NaN;
            }
            return model;
        }
        #endregion
    }
}
