/*
 * Base type for chart drawing objects that holds the same geometry in two forms: screen points in
 * KeyPoints, and saved chart data (time, candle distance, price, open price, adjustment state) in
 * XmlPointData, with an optional XmlBasePoint anchor. XmlPointToKeyPoint rebuilds the screen
 * points from the saved data through a candle, cross-period candle or trend conversion, and sets
 * CanDraw from that result and from the derived ReSetKeyPoints. KeyPointToXmlPoint and
 * KeyPointToXmlPointCrossPeriod write edited screen points back into the saved data. The style
 * setters rebuild the shared brushes and pens that drawing and hit testing use. Conversion, hit
 * testing, moving and tracker drawing all dereference ChartFunction, so it must be assigned first;
 * FixMousePoint and TrendXmlPointToKeyPoint are the members that check it for null.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Drawing.Abstraction.Interface;
using Privotec.DrawLineTool.Model;
using Privotec.DrawLineTool.UI;
using static Privotec.DrawLineTool.UI.Theme;
using Privotec.DrawLineTool.Util;

#endregion

namespace Privotec.DrawLineTool.Graphics
{
    /// <summary>
    ///     Abstract class that represents an object drawn on the screen
    /// </summary>
    public abstract class GraphicsBase
    {
        #region 常量

        /// <summary>
        ///     线条检测误差
        /// </summary>
        protected const double HITTESTWIDTH = 10;

        /// <summary>
        ///     拖动点大小
        /// </summary>
        protected const double HANDLESIZE = 6;

        #endregion

        #region 变量

        /// <summary>
        ///     基准点的X坐标
        /// </summary>
        private double _basePointX;

        /// <summary>
        ///     画线画刷
        /// </summary>
        protected Brush _lineBrush;

        /// <summary>
        ///     背景画刷
        /// </summary>
        protected Brush _backgroundBrush;

        /// <summary>
        ///     画线画笔
        /// </summary>
        protected Pen _linePen;

        /// <summary>
        ///     实线画笔
        /// </summary>
        protected Pen _solidPen;

        /// <summary>
        ///     点线画笔
        /// </summary>
        protected Pen _dottedPen;

        /// <summary>
        ///     线条外扩位置
        /// </summary>
        private int _extendLine;

        /// <summary>
        ///     选择的画线
        /// </summary>
        private bool selected;

        /// <summary>
        ///     指标用颜色
        /// </summary>
        private Color graphicsObjectColor;

        #endregion

        #region 抽象方法和属性

        /// <summary>
        ///     获取顶点
        /// </summary>
        /// <param name="handleNumber">The handle number.</param>
        /// <returns>The handle point</returns>
        public abstract AnchorPointModel GetHandle(int handleNumber);

        /// <summary>
        ///     Drags the whole graphics object
        /// </summary>
        /// <param name="deltaX">The x offset.</param>
        /// <param name="deltaY">The y offset.</param>
        public abstract void DragWholeDrawline(double deltaX, double deltaY);

        /// <summary>
        ///     Moves the handle.
        /// </summary>
        /// <param name="point">The mouse location.</param>
        /// <param name="handleNumber">The handle number.</param>
        public abstract void MoveHandleTo(Point point, int handleNumber);

        /// <summary>
        ///     Gets the handle cursor.
        /// </summary>
        /// <param name="handleNumber">The handle number.</param>
        /// <returns>The cursor to use for the handle.</returns>
        public abstract Cursor GetHandleCursor(int handleNumber);

        /// <summary>
        ///     Test this object to see if it contains the point.
        /// </summary>
        /// <param name="point">The point to test.</param>
        /// <returns>true if the object contains the point</returns>
        public abstract bool Contains(Point point);

        /// <summary>
        ///     重新设置keypoints
        /// </summary>
        /// <returns>bool:重新设置keypoints是否成功</returns>
        public abstract bool ReSetKeyPoints();

        /// <summary>
        ///     重新计算正确的当前显示关键点
        /// </summary>
        public abstract void ReloadKeyPointsList();

        /// <summary>
        ///     获取是否为跨周期画线
        /// </summary>
        public bool IsCrossPeriodLine { get; set; }

        /// <summary>
        ///     顶点（保存需要使用）
        /// </summary>
        public KeyPointData XmlBasePoint { get; set; }

        /// <summary>
        ///     获取或设置画线的颜色（用于序列化）
        /// </summary>
        public string LineBrushKey
        {
            get { return _lineBrushKey; }

            set
            {
                // A null or empty key is ignored, so the previous color, brush and pens stay in
                // place. A non-empty key switches the object back from ObjectColor to keyed
                // coloring.
                if (!string.IsNullOrEmpty(value))
                {
                    _lineBrushKey = value;

                    UsingObjectColor = false;

                    // The brush combines the new key with the current LineOpacity, so the order in
                    // which key and opacity are set does not matter.
                    _lineBrush = SolidColorBrushes.MakeOpacityBrush(value, LineOpacity);

                    // All three pens are rebuilt from the new brush. The dash pen uses the style
                    // mapped from DashLineType, the solid pen has no dash, and the dotted pen
                    // always uses dots whatever DashLineType is.
                    _linePen = Pens.CreateFrozenPen(_lineBrush, LineThickness, DrawlineUtil.GetDashStyle(DashLineType));
                    _solidPen = Pens.CreateFrozenPen(_lineBrush, LineThickness);
                    _dottedPen = Pens.CreateFrozenPen(_lineBrush, LineThickness, DashStyles.Dot);
                }
            }
        }

        /// <summary>
        ///     线条粗细
        /// </summary>
        public double LineThickness
        {
            get { return _lineThickness; }

            set
            {
                // NaN is rejected and leaves the thickness and pens unchanged. Any other value,
                // including zero or a negative number, is stored and used for every pen.
                if (!double.IsNaN(value))
                {
                    _lineThickness = value;
                    _linePen = Pens.CreateFrozenPen(_lineBrush, value, DrawlineUtil.GetDashStyle(DashLineType));
                    _solidPen = Pens.CreateFrozenPen(_lineBrush, value);
                    _dottedPen = Pens.CreateFrozenPen(_lineBrush, value, DashStyles.Dot);
                    // Only this style setter also rebuilds the hit-test pen. Its width is
                    // HITTESTWIDTH plus the thickness, so a thickness of 2 gives a 12 pixel band
                    // for IsContainsPoint.
                    _hitTestPen = Pens.CreateFrozenPen(_lineBrush, LineHitTestWidth);
                }
            }
        }

        /// <summary>
        ///     线条不透明度
        /// </summary>
        public double LineOpacity
        {
            get { return _lineOpacity; }

            set
            {
                // NaN is ignored. The brush is remade from the stored LineBrushKey, not from
                // ObjectColor, so setting the opacity after ObjectColor replaces the object color
                // brush with the keyed one while UsingObjectColor stays true.
                if (!double.IsNaN(value))
                {
                    _lineOpacity = value;

                    _lineBrush = SolidColorBrushes.MakeOpacityBrush(LineBrushKey, value);

                    // The pens are rebuilt so that they use the new brush; pens built earlier
                    // still refer to the old one.
                    _linePen = Pens.CreateFrozenPen(_lineBrush, LineThickness, DrawlineUtil.GetDashStyle(DashLineType));
                    _solidPen = Pens.CreateFrozenPen(_lineBrush, LineThickness);
                    _dottedPen = Pens.CreateFrozenPen(_lineBrush, LineThickness, DashStyles.Dot);
                }
            }
        }

        
        /// <summary>
        ///     获取或设置背景颜色（用于序列化）
        /// </summary>
        public string BackgroundBrushKey
        {
            get { return _backgroundBrushKey; }

            set
            {
                // A null or empty key is ignored. Otherwise the background brush combines the key
                // with the current BackgroundOpacity.
                if (!string.IsNullOrEmpty(value))
                {
                    _backgroundBrushKey = value;

                    _backgroundBrush = SolidColorBrushes.MakeOpacityBrush(value, BackgroundOpacity);
                }
            }
        }

        /// <summary>
        ///     获取或设置背景的不透明度
        /// </summary>
        public double BackgroundOpacity
        {
            get { return _backgroundOpacity; }

            set
            {
                // NaN is ignored; otherwise the background brush is remade from BackgroundBrushKey
                // with the new opacity.
                if (!double.IsNaN(value))
                {
                    _backgroundOpacity = value;

                    _backgroundBrush = SolidColorBrushes.MakeOpacityBrush(BackgroundBrushKey, value);
                }
            }
        }


        /// <summary>
        ///     获取或设置线条类型，DotLine、SolidLine、DashLine
        /// </summary>
        public int DashLineType
        {
            get { return _dashLineType; }

            set
            {
                // The value is not validated and goes to DrawlineUtil.GetDashStyle as is. Only the
                // dash pen is rebuilt, because the solid and dotted pens do not depend on the dash
                // type.
                _dashLineType = value;
                _linePen = Pens.CreateFrozenPen(_lineBrush, LineThickness, DrawlineUtil.GetDashStyle(value));
            }
        }

        /// <summary>
        ///     设置或获取是否锁定
        /// </summary>
        public bool Locked { get; set; }

        /// <summary>
        /// Free-form string pairs kept with the object. It starts as an empty dictionary, so reads
        /// work on a fresh instance unless a caller assigns null.
        /// </summary>
        public Dictionary<string, string> ExtraProperty { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// 是否显示文本标记
        /// </summary>
        public bool? IsShowTextMark { get; set; }


        /// <summary>
        ///     获取或设置线条外扩位置
        /// </summary>
        public int ExtendLine
        {
            get
            {
                // The packed value is recomputed from the five flags on every read, so the field
                // only holds the most recent encoding. The bits are 1 down, 2 up, 4 right, 8 left
                // and 16 IsExtendLine; down plus right reads as 5.
                _extendLine = 0;

                if (IsExtendDownLine)
                {
                    _extendLine |= 1;
                }

                if (IsExtendUpLine)
                {
                    _extendLine |= 2;
                }

                if (IsExtendRightLine)
                {
                    _extendLine |= 4;
                }

                if (IsExtendLeftLine)
                {
                    _extendLine |= 8;
                }

                if (IsExtendLine)
                {
                    _extendLine |= 16;
                }

                return _extendLine;
            }

            set
            {
                // Decodes the same bit layout. Every flag is cleared first, so any bit missing
                // from the new value turns its flag off. Setting 24 turns on only IsExtendLeftLine
                // and IsExtendLine; bits above 16 are stored but never decoded, and the next read
                // drops them.
                _extendLine = value;

                IsExtendDownLine = false;
                IsExtendUpLine = false;
                IsExtendRightLine = false;
                IsExtendLeftLine = false;
                IsExtendLine = false;

                if ((_extendLine & 1) == 1)
                {
                    IsExtendDownLine = true;
                }

                if ((_extendLine & 2) == 2)
                {
                    IsExtendUpLine = true;
                }

                if ((_extendLine & 4) == 4)
                {
                    IsExtendRightLine = true;
                }

                if ((_extendLine & 8) == 8)
                {
                    IsExtendLeftLine = true;
                }

                if ((_extendLine & 16) == 16)
                {
                    IsExtendLine = true;
                }
            }
        }

        /// <summary>
        ///     获取或设置线是否直线
        /// </summary>
        public bool IsExtendLine { get; set; }

        /// <summary>
        ///     获取或设置线是否向左延长
        /// </summary>
        public bool IsExtendLeftLine { get; set; }

        /// <summary>
        ///     获取或设置是否向右延长
        /// </summary>
        public bool IsExtendRightLine { get; set; }

        /// <summary>
        ///     获取或设置是否向上延长
        /// </summary>
        public bool IsExtendUpLine { get; set; }

        /// <summary>
        ///     获取或设置是否向下延长
        /// </summary>
        public bool IsExtendDownLine { get; set; }

        /// <summary>
        ///     获取或设置图形
        /// </summary>
        public DrawLineChartFunction ChartFunction { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether this <see cref="GraphicsBase" /> is selected.
        /// </summary>
        /// <value><c>true</c> if selected; otherwise, <c>false</c>.</value>
        public bool IsSelected
        {
            get { return selected; }

            set
            {
                // Deselecting an object that is already deselected returns at once. Deselecting a
                // selected object resets SelectedHandleNumber to -1 so that no handle stays
                // marked; selecting keeps the current handle number.
                if (!selected && !value)
                {
                    return;
                }

                if (!value)
                {
                    SelectedHandleNumber = -1;
                }

                selected = value;
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether this <see cref="GraphicsBase" /> is modified.
        /// </summary>
        /// <value><c>true</c> if modified; otherwise, <c>false</c>.</value>
        public bool Modified { get; set; }

        /// <summary>
        ///     画线的ID
        /// </summary>
        public long CloudID { get; set; } = -1;

        /// <summary>
        ///     Must be overridden to return a unique ID for each GraphicsBase
        /// </summary>
        public abstract int ID { get; }

        /// <summary>
        ///     画线的xml数据(时间距离)
        /// </summary>
        public List<KeyPointData> XmlPointData = new List<KeyPointData>();

        /// <summary>
        ///     获取当前选中的点
        /// </summary>
        public int SelectedHandleNumber
        {
            get { return _selectedHandleNumber; }

            set { _selectedHandleNumber = value; }
        }

        /// <summary>
        ///     当前画的线源周期
        /// </summary>
        public string SourcePeriodID { get; set; } = string.Empty;

        /// <summary>
        ///     Gets or sets a value indicating whether [object color exists].
        /// </summary>
        /// <value><c>true</c> if [object color exists]; otherwise, <c>false</c>.</value>
        public bool UsingObjectColor { get; protected set; }

        /// <summary>
        ///     Gets or sets the color of the object, for Indictors use
        /// </summary>
        /// <value>The color of the object.</value>
        public Color ObjectColor
        {
            get { return graphicsObjectColor; }

            set
            {
                // Switches to a single-color brush and sets UsingObjectColor. Only _lineBrush is
                // replaced; the pens keep the brush they were built with until a later style
                // setter or UpdateBrushPen rebuilds them.
                UsingObjectColor = true;
                graphicsObjectColor = value;

                _lineBrush = SolidColorBrushes.CreateFrozenSolidColorBrush(graphicsObjectColor);
            }
        }

        #endregion

        #region 属性

        /// <summary>
        ///     Gets the hit test width in pixel.
        /// </summary>
        /// <value>The hit test width.</value>
        protected double LineHitTestWidth => HITTESTWIDTH + LineThickness;

        /// <summary>
        ///     是否显示
        /// </summary>
        public bool IsVisible
        {
            get { return _isVisible; }

            set
            {
                // Setting the same value returns early. Any real change clears the selection field
                // directly rather than through IsSelected, so SelectedHandleNumber keeps its
                // value.
                if (_isVisible == value)
                {
                    return;
                }

                _isVisible = value;
                selected = false;
            }
        }

        /// <summary>
        ///     指标分享
        /// </summary>
        public bool Shareable { get; set; }

        /// <summary>
        ///     是否设置画线
        /// </summary>
        public bool SettingKeyPoints { get; set; }

        #endregion

        #region 公共方法

        /// <summary>
        ///     Must be overridden to display GraphicsBase Name, Similar to GetType().Name
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        ///     Must be overridden to return the number of handles for each GraphicsBase
        /// </summary>
        public abstract int HandleCount { get; }

        /// <summary>
        ///     Makes the hit test.
        /// </summary>
        /// <param name="point">The point for the hit test.</param>
        /// <returns>Which node was hit, -1 if none</returns>
        public virtual int MakeHitTest(Point point)
        {
            // The result is -1 for no hit, 0 for the body (through Contains), or 1..HandleCount
            // for a handle. Hidden objects, objects with CanDraw false and points outside the plot
            // area never register a hit.
            if (!IsVisible)
            {
                return -1;
            }

            if (!CanDraw)
            {
                return -1;
            }

            if (!InPlotArea(point))
            {
                return -1;
            }

            //// Check to see if hit is an handle of the current selected draw
            if (IsSelected)
            {
                ////被选择的画线才显示handle

                for (var i = HandleCount; i > 0; i--)
                {
                    // Handles are checked from the highest number down, so where two handle
                    // squares overlap, the higher-numbered handle wins. Handles are tested only
                    // while the object is selected, which matches DrawTracker drawing them only
                    // then.
                    var handle = GetHandle(i);
                    var handleRect = GetHandleRectangle(handle.Point);

                    if (handleRect.Contains(point))
                    {
                        return i;
                    }
                }
            }

            //// Check to see if the object contains the point 
            if (Contains(point))
            {
                // The body test comes after the handle test, so a click on a handle of a selected
                // line picks the handle rather than the line.
                return 0;
            }

            //// None of the above, no hit
            return -1;
        }

        /// <summary>
        ///     Determines whether the specified point is near the specified Draw line.
        /// </summary>
        /// <param name="point">The mouse routedEvent args</param>
        /// <param name="lineStart">The line start point.</param>
        /// <param name="lineEnd">The line end point.</param>
        /// <returns>
        ///     <c>true</c> if [is near line] [the specified e]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsContainsPoint(Point point, Point lineStart, Point lineEnd)
        {
            // A single LineGeometry is reused for every test instead of being allocated per call.
            // The point counts as on the line when it lies inside the stroke of _hitTestPen, which
            // means within half the pen width of the segment.
            _lineGeometry.StartPoint = lineStart;
            _lineGeometry.EndPoint = lineEnd;

            // Draw the line with the same pen has the expanded HitTest
            if (_lineGeometry.StrokeContains(_hitTestPen, point))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        ///     拉选的时候handle增大的矩形
        /// </summary>
        /// <param name="point">所在点</param>
        /// <returns>矩形rect</returns>
        private Rect GetHandleRectangle(Point point)
        {
            // The square grows with the line thickness. A thickness of 2 gives 6 + 4 = 10, so a
            // handle at (100, 50) becomes a 10 by 10 rectangle starting at (95, 45).
            var size = HANDLESIZE + 2 * LineThickness;

            return new Rect(point.X - (size / 2), point.Y - (size / 2), size, size);
        }

        /// <summary>
        ///     Draws the tracker points.
        /// </summary>
        /// <param name="drawingContext">The drawing context.</param>
        private void DrawTracker(DrawingContext drawingContext)
        {
            //// Draw each tracker box

            for (var i = 1; i <= HandleCount; i++)
            {
                // Handles are drawn as 1..HandleCount, the same numbering that MakeHitTest
                // returns. A handle whose point is exactly (-1, -1) is not drawn.
                var handle = GetHandle(i);

                if (handle.Point.X == -1 && handle.Point.Y == -1)
                {
                    continue;
                }

                var rectHandle = GetHandleRectangle(handle.Point);

                var center = new Point((rectHandle.Left + rectHandle.Right) / 2, (rectHandle.Top + rectHandle.Bottom) / 2);
                var radiusX = (rectHandle.Right - rectHandle.Left) / 2;
                var radiusY = (rectHandle.Bottom - rectHandle.Top) / 2;

                // Handles flagged as key points are drawn as circles inscribed in the handle
                // square; other handles are drawn as filled squares. Both are outlined with the
                // solid pen.
                if (handle.IsKeyPoint == false)
                {
                    drawingContext.DrawRectangle(Theme.Brushes[BrushKeys.Gray1], _solidPen, rectHandle);
                }
                else
                {
                    drawingContext.DrawEllipse(Theme.Brushes[BrushKeys.Gray1], _solidPen, center, radiusX, radiusY);
                }

                // On the main chart, the selected handle also gets an inner dot one third of the
                // handle radius. No dot is drawn on a deputy chart. ChartFunction must not be null
                // here.
                if (ChartFunction.IsDeputyChart == false && i == SelectedHandleNumber)
                {
                    //// 被选中的节点
                    drawingContext.DrawEllipse(_lineBrush, _solidPen, center, radiusX / 3.0, radiusY / 3.0);
                }
            }
        }

        #endregion

        #region 函数

        /// <summary>
        ///     根据鼠标点获取指数K线关键点数据
        /// </summary>
        /// <param name="pt">The point of mouse</param>
        /// <param name="baseX">The base point X of first candle</param>
        /// <param name="kLineSpace">The space between two candles</param>
        /// <param name="allDateTimes">The totol kline's datetime</param>
        /// <returns>bpoint</returns>
        private KeyPointData GetKeyPointData(Point pt, double baseX, double kLineSpace, List<DateTime> allDateTimes)
        {
            // A missing chart function raises NullReferenceException at once; KeyPointToXmlPoint,
            // the caller, catches and logs it.
            if (ChartFunction == null)
            {
                throw new NullReferenceException();
            }

            // The candle offset is the pixel distance from the reference X divided by one candle
            // width, rounded to the nearest candle. With base 500, width 10 and X 473 the ratio is
            // -2.7, which rounds to -3. Math.Round uses banker's rounding, so -2.5 becomes -2.
            int offsetIndex = (int)Math.Round((pt.X - baseX) / kLineSpace);
            var ptPrice = ChartFunction.GetYValueByMouseY(pt.Y);

            // DateTime(1) is one tick into year 1. It stays when the offset falls outside the
            // loaded candles, and the loaders treat a year-1 time as a signal to place the point
            // by Distance instead.
            var ptDateTime = new DateTime(1);                            
            // The index is Count - 2 + offset because KeyPointToXmlPoint anchors baseX to the
            // second-to-last cached candle when there is more than one. With 100 cached times and
            // offset -3, the time comes from index 95. An index outside 0..Count-1 keeps the
            // year-1 default.
            if(allDateTimes.Count > (allDateTimes.Count + offsetIndex - 2) && (allDateTimes.Count + offsetIndex - 2 >= 0))
            {
                ptDateTime = allDateTimes[allDateTimes.Count + offsetIndex - 2];
            }

            // The open price at that time is stored with the point, so GetFuQuanScale can later
            // compare it with the open price under the current adjustment and rescale the price.
            var ptOpenPrice = ChartFunction.getYOpenPriceFromPoint(ptDateTime);
            var keyPoint = new KeyPointData(offsetIndex, ptDateTime, ptPrice, ptOpenPrice);
            return keyPoint;
        }

        /// <summary>
        ///     根据鼠标点获取指数K线关键点关键数据（跨周期）
        /// </summary>
        /// <param name="pt">当前鼠标点</param>
        /// <param name="lastPtMouseX">最后关键点的X</param>
        /// <param name="kLineSpace">K线中每个K线之间的间距</param>
        /// <param name="firstTime">第一个点的日期</param>
        /// <param name="firstPtX">第一个关键点的X鼠标坐标</param>
        /// <param name="allDateTimes">当前周期的所有日期</param>
        /// <returns>关键点数据</returns>
        private KeyPointData GetCrossPeriodKeyPointData(Point pt, double lastPtMouseX, double kLineSpace, DateTime firstTime, double firstPtX, List<DateTime> allDateTimes)
        {
            // Cross-period points are stored by time instead of by candle distance, so the result
            // always has Distance 0.
            if (ChartFunction == null)
            {
                throw new NullReferenceException();
            }

            var ptPrice = ChartFunction.GetYValueByMouseY(pt.Y);
            var ptDateTime = ChartFunction.GetDatetimeByMouseX(pt.X);

            // 当前周期只是存在一个hour_1(例如：周k)，上一个周期有多个merge_num画线则出现问题，加此补丁
            if (ptDateTime.Year == 1 || (pt.X - lastPtMouseX > kLineSpace))
            {
                // The time found from the mouse X is replaced when its year is 1 (no candle under
                // the point) or when the point lies more than one candle width right of the last
                // candle. In that case the candle is counted back from firstTime: firstIndex 200,
                // firstPtX 800, X 760 and width 10 give offset 4 and index 196.
                var firstIndex = allDateTimes.BinarySearch(firstTime);

                // The integer cast truncates toward zero, unlike Math.Round in GetKeyPointData, so
                // 4.9 candle widths gives 4. Points right of firstPtX give a negative offset and
                // move the index forward.
                var indexOffset = (int)((firstPtX - pt.X) / kLineSpace);
                // An index outside the loaded times returns null. KeyPointToXmlPointCrossPeriod
                // then clears XmlPointData and waits for more history to load.
                if (((firstIndex - indexOffset) < 0) || (firstIndex - indexOffset) > allDateTimes.Count - 1)
                {
                    // 跨周期画线，数据没加载出来，需要等待历史数据加载出来
                    return null; // historyDataLoading
                }

                ptDateTime = allDateTimes[firstIndex - indexOffset];
            }

            var ptOpenPrice = ChartFunction.getYOpenPriceFromPoint(ptDateTime);
            var keyPoint = new KeyPointData(0, ptDateTime, ptPrice, ptOpenPrice);
            return keyPoint;
        }

        /// <summary>
        ///     Judge whether the candle type of line can mouse move. The mouse move location is relative.
        /// </summary>
        /// <param name="allPoints">all points of chart.</param>
        /// <param name="deltaX">Current mouse relative move distane.</param>
        /// <returns>Whether the chart can move.</returns>
        private bool CandlePointCanMove(List<double> allPoints, double deltaX)
        {
            // The allowed range runs from the X of the first cached candle to the X of the last,
            // both derived from the base candle. Base X 600 at index 50, width 8 and 80 candles
            // give 600 - 400 = 200 and 600 + 29 * 8 = 832.
            double space = ChartFunction.GetStickInterval() + ChartFunction.GetStickWidth();
            var cachedTradingDates = ChartFunction.GetAllCandleDateTimes(out var baseX, out var baseDt, out var baseIndex);
            var minBoundary = baseX - (baseIndex * space);
            var maxBoundary = baseX + ((cachedTradingDates.Count - 1 - baseIndex) * space);

            // allPoints must not be empty, because Min and Max throw on an empty sequence. The
            // move is refused if either extreme would leave the range after adding deltaX.
            var minX = allPoints.Min();
            var maxX = allPoints.Max();

            // 已经无法移动了，点击会往前移动线消失
            if (minX + deltaX < minBoundary || maxX + deltaX > maxBoundary)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        ///     xml中的数据转换为绘制所需的keypoints（非跨周期）
        /// </summary>
        /// <param name="allDateTimes">当前周期中的全部时间</param>
        /// <param name="firstScreenPointMouseX">当前K线所做的最大压缩宽度的右边X</param>
        /// <param name="firstScreenPointDate">当前K线所做的最大压缩宽度的右边对应的时间</param>
        /// <param name="firstScreenPointInAllDataIndex">第一根关键K线在该周期所有数据中所处的位置</param>
        /// <returns>转换是否成功</returns>
        private bool CandleXmlPointToKeyPoint(List<DateTime> allDateTimes, double firstScreenPointMouseX, DateTime firstScreenPointDate, int firstScreenPointInAllDataIndex)
        {
            // Turns saved candle data into screen points for a line drawn in this period.
            // _basePointX is reset to NaN so that a point with no usable time can only be placed
            // by distance once a base X has been found.
            int bPointIndex = 0;
            _basePointX = double.NaN;

            // One candle slot is the stick width plus the gap; every distance-based X is a whole
            // number of these slots from the base.
            double space = ChartFunction.GetStickInterval() + ChartFunction.GetStickWidth();
            double scale = 1;
            // When a saved base point exists, its time gives the reference X and its open price
            // gives the adjustment scale used for every point.
            if (XmlBasePoint != null)
            {
                // 获取基准点的横坐标
                DateTime xmlPointDateTime = XmlBasePoint.RealTime;
                var basePointMouseX = ChartFunction.GetMouseXByDatetime(xmlPointDateTime);

                // K线压缩后对应的具体时间无数据
                if (basePointMouseX <= 0)
                {
                    // If the time has no on-screen X, its index in the full time list is converted
                    // relative to the first screen candle. Only a positive index is accepted, so a
                    // missing time or index 0 fails the load. Both branches give
                    // firstScreenPointMouseX + (index - firstScreenPointInAllDataIndex) * space:
                    // first X 900 at index 300, time at index 290 and width 10 give 800.
                    int widthCount = allDateTimes.BinarySearch(XmlBasePoint.RealTime);
                    if (widthCount > 0)
                    {
                        //需要在最大宽度的右边还是左边超过时间段都是无效的
                        if (firstScreenPointDate > XmlBasePoint.RealTime)
                        {
                            //最大宽度右边
                            basePointMouseX = firstScreenPointMouseX - ((firstScreenPointInAllDataIndex - widthCount) * space);
                        }
                        else
                        {
                            //最大宽度左边
                            basePointMouseX = firstScreenPointMouseX + ((widthCount - firstScreenPointInAllDataIndex) * space);
                        }
                    }
                    else
                    {
                        return false; //无效
                    }
                }

                scale = GetFuQuanScale(XmlBasePoint.RealTime, XmlBasePoint.OpenPrice, XmlBasePoint.FuquanState, false);

                // -1 from GetFuQuanScale means the adjustment state makes the line unshowable, so
                // the whole conversion fails.
                if (scale == -1)
                {
                    return false;
                }

                // The base X is stored only after the scale succeeds. Later points without a
                // usable time are placed at this X plus Distance candle widths.
                _basePointX = basePointMouseX;
            }

            // Points are appended in XmlPointData order, so KeyPoints[i] matches XmlPointData[i]
            // unless a point is skipped by continue below.
            foreach (var candlePoint in XmlPointData)
            {
                // 对指定的蜡烛进行转换。转成具体时间
                if (XmlBasePoint == null)
                {
                    // Without a saved base point, the first data point acts as the base; its X and
                    // scale anchor every later point, and bPointIndex tells the first point from
                    // the later ones.
                    if (bPointIndex == 0)
                    {
                        // 获取基准点的横坐标

                        DateTime xmlPointDateTime = candlePoint.RealTime;
                        var basePointMouseX = ChartFunction.GetMouseXByDatetime(xmlPointDateTime);
                        //压缩后的K线对应时间无数据
                        if (basePointMouseX <= 0)
                        {
                            int widthCount = allDateTimes.BinarySearch(candlePoint.RealTime);
                            if (widthCount > 0)
                            {
                                if (firstScreenPointDate > candlePoint.RealTime)
                                {
                                    basePointMouseX = firstScreenPointMouseX - ((firstScreenPointInAllDataIndex - widthCount) * space);
                                }
                                else
                                {
                                    basePointMouseX = firstScreenPointMouseX + ((widthCount - firstScreenPointInAllDataIndex) * space);
                                }
                            }
                            else
                            {
                                return false; //无效
                            }
                        }

                        // The scale comes from the first point and is reused for all later points.
                        scale = GetFuQuanScale(candlePoint.RealTime, candlePoint.OpenPrice, candlePoint.FuquanState, false);

                        if (scale == -1)
                        {
                            return false;
                        }

                        _basePointX = basePointMouseX;

                        var ptY = 0.0;
                        // The scaled price becomes a Y, and a price the chart cannot map fails the
                        // whole load. For example, stored price 10, stored open 20 and current
                        // open 10 give scale 0.5 and a plotted price of 5.
                        if (!ChartFunction.GetMouseYbyYValue(candlePoint.Price * scale, out ptY))
                        {
                            return false;
                        }

                        var pt = new Point(basePointMouseX, ptY);
                        KeyPoints.Add(pt);
                    }
                    else
                    {
                        double pointX = 0;
                        DateTime pointTime = candlePoint.RealTime;
                        // A year-1 time, the default that GetKeyPointData leaves outside loaded
                        // data, is placed by distance from the base. Base X 400, Distance 3 and
                        // width 10 give 430.
                        if (pointTime.Year == 1 && !double.IsNaN(_basePointX))
                        {
                            pointX = _basePointX + (candlePoint.Distance * space);
                        }
                        else
                        {
                            pointX = ChartFunction.GetMouseXByDatetime(pointTime);
                            if (pointX <= 0)
                            {
                                // With no base X the point cannot be placed, so it is skipped
                                // instead of failing the load. This leaves fewer screen points
                                // than data points.
                                if (double.IsNaN(_basePointX))
                                {
                                    continue;
                                }

                                pointX = _basePointX + (candlePoint.Distance * space);
                            }
                        }

                        double ptY = 0;
                        if (!ChartFunction.GetMouseYbyYValue(candlePoint.Price * scale, out ptY))
                        {
                            return false;
                        }

                        // 如果画线超出视图区域，就隐藏画线
                        var maxValue = 999999.0;
                        var minValue = -9999.0;

                        // The initial bounds are overwritten, because an out argument is always
                        // assigned. A scaled price outside the returned range fails the load,
                        // which hides the line.
                        DrawlineUtil.GetPriceRange(ChartFunction, out maxValue, out minValue);
                        if (candlePoint.Price * scale > maxValue || (candlePoint.Price * scale < minValue))
                        {
                            return false;
                        }

                        var pt = new Point(pointX, ptY);
                        KeyPoints.Add(pt);
                    }
                }
                else
                {
                    // When a saved base point exists, every data point takes this path, the first
                    // one included. X comes from the point's own time when that time is on screen,
                    // and otherwise from the base plus distance.
                    double pointX = 0;
                    DateTime pointTime = candlePoint.RealTime;
                    if (pointTime.Year == 1 && !double.IsNaN(_basePointX))
                    {
                        pointX = _basePointX + (candlePoint.Distance * space);
                    }
                    else
                    {
                        pointX = ChartFunction.GetMouseXByDatetime(pointTime);
                        //套壳压缩K线的时候，距离基准点之间K线数据没有了
                        if (pointX <= 0)
                        {
                            if (double.IsNaN(_basePointX))
                            {
                                continue;
                            }

                            pointX = _basePointX + (candlePoint.Distance * space);
                        }
                    }

                    double ptY = 0;
                    if (!ChartFunction.GetMouseYbyYValue(candlePoint.Price * scale, out ptY))
                    {
                        return false;
                    }

                    // 如果画线超出视图区域，就隐藏画线
                    var maxValue = 999999.0;
                    var minValue = -9999.0;
                    DrawlineUtil.GetPriceRange(ChartFunction, out maxValue, out minValue);
                    if (candlePoint.Price * scale > maxValue || (candlePoint.Price * scale < minValue))
                    {
                        return false;
                    }

                    var pt = new Point(pointX, ptY);

                    KeyPoints.Add(pt);
                }

                // Counts only points that reached the end of the loop body; after the first such
                // point, every later point uses the non-base branch.
                bPointIndex++;
            }

            // Returns true even if some points were skipped; XmlPointToKeyPoint then checks
            // whether KeyPoints is empty.
            return true;
        }

        /// <summary>
        ///     xml中的数据转换为绘制所需的keypoints
        /// </summary>
        /// <param name="allDateTimes">当前周期中的全部时间</param>
        /// <param name="firstScreenPointMouseX">当前K线所做的最大压缩宽度的右边X</param>
        /// <param name="firstScreenPointDate">当前K线所做的最大压缩宽度的右边对应的时间</param>
        /// <param name="firstScreenPointInAllDataIndex">第一根关键K线在该周期所有数据中所处的位置</param>
        /// <returns>转换是否成功</returns>
        private bool CandleXmlPointToKeyPointCrossPeriod(List<DateTime> allDateTimes, double firstScreenPointMouseX, DateTime firstScreenPointDate, int firstScreenPointInAllDataIndex)
        {
            // Maps each saved time into the current period's candle list, so the line can be
            // reloaded in a different period. Any exception is logged, reported and turned into
            // false.
            try
            {
                double space = ChartFunction.GetStickInterval() + ChartFunction.GetStickWidth();
                // scale is declared outside the loop, so a point without a positive open price
                // reuses the previous point's scale, or 1 for the first point.
                double scale = 1;

                foreach (var candlePoint in XmlPointData)
                {
                    // On periods that are not over-day, a saved time of exactly midnight is moved
                    // to a session boundary before the candle lookup.
                    var pointTime = candlePoint.RealTime;

                    // 周期时间可能存在00：00这种时间点
                    if (pointTime.TimeOfDay == new TimeSpan() && !ChartFunction.GetPeriod().IsOverDay)
                    {
                        // Open and close times must be known; a year of 1 on either one fails the
                        // load.
                        if(ChartFunction.OpenTime.Year == 1 || ChartFunction.CloseTime.Year == 1)
                        {
                            return false;
                        }

                        // The earliest saved time maps to the session open; any other midnight
                        // time maps to the session close. Min rescans every point each time this
                        // check runs.
                        if (pointTime == XmlPointData.Min(x => x.RealTime))
                        {
                            var tradeDate = pointTime;

                            // 跨夜盘
                            if (ChartFunction.OpenTime.TimeOfDay > ChartFunction.CloseTime.TimeOfDay)
                            {
                                // For an overnight session, a foreign-exchange point moves to the
                                // previous calendar day. Other markets take the last loaded candle
                                // dated before the point, and keep the point's own date when no
                                // earlier candle exists.
                                if (MarketHelper.IsForeignExchange(ChartFunction.CurrentSecurity.Market))
                                {
                                    tradeDate = pointTime.AddDays(-1);
                                }
                                else
                                {
                                    // The loop stops before the last entry, and also at the first
                                    // entry dated on or after the point, so tradeDate ends as the
                                    // latest earlier candle among those checked.
                                    for (int i = 0; i < allDateTimes.Count - 1; i++)
                                    {
                                        if (allDateTimes[i].Date >= pointTime.Date)
                                        {
                                            break;
                                        }

                                        tradeDate = allDateTimes[i];
                                    }
                                }
                            }

                            // Rebuilds the time on the trade date at the open hour and minute,
                            // with seconds dropped; for example, an open time of 21:00 gives that
                            // date at 21:00.
                            pointTime = new DateTime(tradeDate.Date.Year, tradeDate.Date.Month, tradeDate.Date.Day, ChartFunction.OpenTime.Hour, ChartFunction.OpenTime.Minute, 0);
                        }
                        else
                        {
                            // 跨夜盘的外汇，00:00转换为下一日的收盘时间
                            if (MarketHelper.IsForeignExchange(ChartFunction.CurrentSecurity.Market) && ChartFunction.OpenTime.TimeOfDay > ChartFunction.CloseTime.TimeOfDay)
                            {
                                // Overnight foreign-exchange sessions close on the next calendar
                                // day, so midnight becomes the next day's close time; other
                                // markets use the close time on the same date.
                                var tradeDate = pointTime;

                                // 跨夜盘
                                if (ChartFunction.OpenTime.TimeOfDay > ChartFunction.CloseTime.TimeOfDay)
                                {
                                    tradeDate = pointTime.AddDays(1);
                                }

                                pointTime = new DateTime(tradeDate.Date.Year, tradeDate.Date.Month, tradeDate.Date.Day, ChartFunction.CloseTime.Hour, ChartFunction.CloseTime.Minute, 0);
                            }
                            else
                            {
                                pointTime = new DateTime(pointTime.Date.Year, pointTime.Date.Month, pointTime.Date.Day, ChartFunction.CloseTime.Hour, ChartFunction.CloseTime.Minute, 0);
                            }
                        }
                    }

                    // 判断当前周期的时间中是否有转换出来的时间

                    int index = ChartFunction.GetCandleContainedIndex(allDateTimes, pointTime);

                    // -1 means no candle in this period contains the time. This method runs only
                    // for cross-period lines, so that case fails the load until more history is
                    // available.
                    if (index == -1 && IsCrossPeriodLine)
                    {
                        return false; // 没找到对应时间，找历史数据的id
                    }

                    // The candle time that actually shows the point is recorded on the saved
                    // point.
                    candlePoint.CurrentDisplayTime = allDateTimes[index];

                    // 计算出在当前周期的坐标
                    double ptX = -1;

                    // 超过压缩最大宽度右边，包括未来
                    if (firstScreenPointDate > candlePoint.RealTime)
                    {
                        // X is measured from the first screen candle in whole candle slots; both
                        // branches give firstScreenPointMouseX + (index -
                        // firstScreenPointInAllDataIndex) * space.
                        ptX = firstScreenPointMouseX - ((firstScreenPointInAllDataIndex - index) * space);
                    }

                    // 压缩最大宽度左边
                    else
                    {
                        ptX = firstScreenPointMouseX + ((index - firstScreenPointInAllDataIndex) * space);
                    }

                    // Only points that carry an open price are rescaled. GetFuQuanScale is told
                    // this is a cross-period line, so it compares adjustment states before
                    // rescaling.
                    if (candlePoint.OpenPrice > 0)
                    {
                        scale = GetFuQuanScale(candlePoint.RealTime, candlePoint.OpenPrice, candlePoint.FuquanState, true);

                        if (scale == -1)
                        {
                            return false;
                        }
                    }

                    double ptY;
                    if (!ChartFunction.GetMouseYbyYValue(candlePoint.Price * scale, out ptY))
                    {
                        return false;
                    }

                    // 如果画线超出视图区域，就隐藏画线
                    var maxValue = 999999.0;
                    var minValue = -9999.0;
                    // The same visibility rule as the non-cross-period path: a scaled price
                    // outside the chart's price range fails the load.
                    DrawlineUtil.GetPriceRange(ChartFunction, out maxValue, out minValue);

                    if (candlePoint.Price * scale > maxValue || (candlePoint.Price * scale < minValue))
                    {
                        return false;
                    }

                    var pt = new Point(ptX, ptY);
                    KeyPoints.Add(pt);
                }

                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError("跨周期xml转化为keypoint出错：" + ex.ToString());
                DrawLineToolInit.Instance.UploadException("画线", "CandleXmlPointToKeyPointCrossPeriod", ex, "");
                return false;
            }
        }

        /// <summary>
        ///     xml中的数据转换为绘制所需的keypoints
        /// </summary>
        /// <returns>转换是否成功</returns>
        private bool TrendXmlPointToKeyPoint()
        {
            // Trend charts position points by data index rather than by candle width. A missing
            // chart returns false here instead of throwing.
            if (ChartFunction == null)
            {
                return false;
            }

            int bPointIndex = 0;

            if (XmlBasePoint != null)
            {
                DateTime xmlPointDateTime = XmlBasePoint.RealTime;

                // 获取基准点的对应点的位置
                var distance = ChartFunction.GetIndexByDatetime(xmlPointDateTime);

                // The base point's index anchors the later Distance values. A missing base time
                // fails the load unless the line is cross-period, in which case points are found
                // by time instead.
                if (!IsCrossPeriodLine && distance < 0)
                {
                    return false;
                }

                bPointIndex = distance;
            }

            foreach (var trendPoint in XmlPointData)
            {
                DateTime trendPointTime = trendPoint.RealTime; // 指标线具体时间
                int trendPointIndex = -1;

                // Cross-period points are located by the time they fall in. Other points use the
                // base index plus Distance; base index 120 and Distance 5 give index 125.
                if (IsCrossPeriodLine)
                {
                    trendPointIndex = ChartFunction.GetTrendIndexOfContainedDatetime(trendPoint, trendPointTime, XmlPointData);
                }
                else
                {
                    if (XmlBasePoint != null)
                    {
                        trendPointIndex = bPointIndex + trendPoint.Distance;

                        // 旧版本画线保存时间为1/1/1的时间点, 需要特殊处理
                        if (trendPoint.Distance > 0 && trendPointTime.Year == 1)
                        {
                            List<DateTime> trendDataTimes = ChartFunction.DataProvider.TrendDataCollection.GetAllTrendCacheData();

                            // 加载数据时，当前加载的所以数据包括未来数据，因此index的值有可能大于未来数据的总数
                            // 当大于未来所有数据的总量时，需要设置成-1
                            if (trendPointIndex >= trendDataTimes.Count)
                            {
                                // A year-1 time with a positive distance can point beyond the
                                // cached trend data. An index at or past the cache count becomes
                                // -1, which fails the load below.
                                trendPointIndex = -1;
                            }
                        }
                    }
                    else
                    {
                        // Without a base point, the point's own time gives its index.
                        trendPointIndex = ChartFunction.GetIndexByDatetime(trendPointTime);
                    }
                }

                // Any point that cannot be indexed fails the whole load, whereas the candle path
                // may skip such points.
                if (trendPointIndex < 0)
                {
                    return false;
                }

                var trendPointX = ChartFunction.GetMouseXByIndex(trendPointIndex);

                double trendPointY = 0;

                //// 获取点的坐标点的位置

                if (!ChartFunction.GetMouseYbyYValue(trendPoint.Price, out trendPointY))
                {
                    return false;
                }

                var pt = new Point(trendPointX, trendPointY);

                // Trend prices are plotted without adjustment scaling.
                KeyPoints.Add(pt);
            }

            return true;
        }

        /// <summary>
        ///   获取相对于当前画线复权比例
        ///  </summary>
        ///  <param name="realTime">当前点realTime</param>
        ///  <param name="ptOpenPrice">存储画线的open</param>
        ///  <returns>复权比例</returns>
        private double GetFuQuanScale(DateTime realTime, double ptOpenPrice, string fuquanState, bool isCrossPeriod)
        {
            // This is an exact type check, so subclasses of GraphicsHorizonLine do not return here
            // and reach the pattern checks below. A result of -1 means the line must not be shown.
            if (GetType() == typeof(GraphicsHorizonLine))
            {
                return 1;
            }

            // 正股存在复权的处理，非正股不存在复权
            if (ChartFunction != null && ChartFunction.CurrentSecurity != null)
            {
                // Only markets accepted by the two MarketHelper checks are rescaled. Any other
                // market, or a missing chart or security, gives 1.
                if (MarketHelper.IsOneOfShanghaiShenzhenStockA(ChartFunction.CurrentSecurity.Market) || MarketHelper.IsOneOfStockB(ChartFunction.CurrentSecurity.Market))
                {
                    if (isCrossPeriod || (this is GraphicsHorizonLine) || (this is GraphicsProfitLossbase))
                    {
                        // 获取复权状态
                        // 当前复权状态
                        string rightState = RightConverter.ToProtocolString(ChartFunction.DataProvider.CandleDataCollection.GetRightArgs().Status);

                        // States are compared as protocol strings, with "Q" and empty treated as
                        // the same state; matching states need no rescaling.
                        bool isSameFuquanState = rightState == fuquanState || (rightState == "Q" && fuquanState == string.Empty) || (rightState == string.Empty && fuquanState == "Q");
                        if (isSameFuquanState)
                        {
                            return 1;
                        }

                        // Horizontal and profit/loss lines are never rescaled; a state mismatch
                        // hides them instead.
                        if (this is GraphicsHorizonLine || (this is GraphicsProfitLossbase))
                        {
                            // 水平线、价格类线复权状态不一致时不显示
                            return -1;
                        }

                        // 获取当前点对应时间下的开盘价
                        var newPrice = ChartFunction.getYOpenPriceFromPoint(realTime);
                        // -1 from the open price lookup also hides the line.
                        if (newPrice == -1)
                        {
                            return -1;
                        }

                        // The ratio of the current open to the saved open maps the saved price to
                        // the current adjustment: saved open 20 and current open 10 give 0.5.
                        var scale = newPrice / ptOpenPrice;
                        return scale;
                    }

                    // Lines that are not cross-period, and are not horizontal or profit/loss
                    // lines, are rescaled by the open price ratio without comparing states.
                    return ChartFunction.getYOpenPriceFromPoint(realTime) / ptOpenPrice;
                }
            }

            return 1;
        }
        #endregion

        #region 虚方法

        /// <summary>
        ///     Draws the optional tracker and any dependent values.
        /// </summary>
        /// <param name="drawingContext">The drawing context.</param>
        public virtual void Draw(DrawingContext drawingContext)
        {
            //// Draw tracker points 
            if (IsSelected)
            {
                // The base implementation draws nothing except the handles, and only for a
                // selected object.
                DrawTracker(drawingContext);
            }
        }

        #endregion

        #region 判断是否在绘图区内

        /// <summary>
        ///     判断当前画线是否可见更新画线坐标
        /// </summary>
        /// <param name="point">画线点</param>
        /// <returns>是否可见</returns>
        public bool InPlotArea(Point point)
        {
            // Edges count as inside: a plot area spanning X 0 to 800 accepts X 800 but rejects
            // 800.5.
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();

            // 对应周期矩阵，不可见就不改变关键点
            if (point.X < plotArea.Left || point.X > plotArea.Right || point.Y < plotArea.Top || point.Y > plotArea.Bottom)
            {
                return false;
            }

            return true;
        }
        #endregion

        /// <summary>
        ///     绘制两点之间的直线
        /// </summary>
        /// <param name="drawingContext">The drawing context.</param>
        /// <param name="pen">画笔</param>
        /// <param name="start">起点</param>
        /// <param name="end">终点</param>
        public void DrawTwoPointLine(DrawingContext drawingContext, Pen pen, Point start, Point end)
        {
            // DrawLineChartHelpers adjusts the endpoints for the line thickness, and the first two
            // points it returns are drawn.
            var points = DrawLineChartHelpers.FixStraightLinePoints(start, end, LineThickness);
            drawingContext.DrawLine(pen, points[0], points[1]);
        }

        /// <summary>
        /// Shared by IsContainsPoint, which reassigns its endpoints on every call.
        /// </summary>
        protected LineGeometry _lineGeometry = new LineGeometry();
        /// <summary>
        /// Until LineThickness is set, hit testing uses this pen of width HITTESTWIDTH; the
        /// LineThickness setter then replaces it with one of width HITTESTWIDTH plus the thickness.
        /// </summary>
        protected Pen _hitTestPen = Pens.MakePen(BrushKeys.F1, HITTESTWIDTH, null);

        /// <summary>
        /// 获取或设置背景是否可见
        /// </summary>
        public bool BackgroundVisible { get; set; } = DrawlineConfigSetting.DefaultBackgroundVisible;

        /// <summary>
        /// The style backing fields start from configuration defaults. They are assigned directly
        /// rather than through the setters, so no brush or pen is built from them until a setter or
        /// UpdateBrushPen runs.
        /// </summary>
        private string _lineBrushKey = DrawlineConfigSetting.DefaultLineBrushKey;
        private double _lineThickness = DrawlineConfigSetting.DefaultLineThickness;
        private double _lineOpacity = DrawlineConfigSetting.DefaultLineOpacity;
        private string _backgroundBrushKey = DrawlineConfigSetting.DefaultBackgroundBrushKey;
        private double _backgroundOpacity = DrawlineConfigSetting.DefaultBackgroundOpacity;
        private int _dashLineType = DrawlineConfigSetting.DefaultDashLineType;

        /// <summary>
        /// 绘制画线的关键点
        /// </summary>
        public List<Point> KeyPoints = new List<Point>();
        /// <summary>
        /// -1 means no handle is selected; handle numbers start at 1.
        /// </summary>
        private int _selectedHandleNumber = -1;
        /// <summary>
        /// 获取或设置指标线是否可以绘制
        /// </summary>
        public bool CanDraw { get; set; } = true;
        /// <summary>
        /// 锚点
        /// </summary>
        public AnchorPointModel AnchorPoint { get; set; } = new AnchorPointModel();

        /// <summary>
        /// Initializes a new instance of the <see cref="GraphicsBase"/> class.
        /// </summary>
        protected GraphicsBase()
        {
        }

        private bool _isVisible = true;

        /// <summary>
        /// 根据传入的点根据图形框的宽和高上下左右拖动
        /// </summary>
        /// <param name="allPoints">图形的所有坐标点</param>
        /// <param name="deltaX">当前鼠标X轴移动偏移量</param>
        /// <returns>是否可以移动</returns>
        public bool CanMove(List<double> allPoints, double deltaX, bool canMoveToFuture = true)
        {
            // 获取绘图区域
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();

            // 蜡烛线的画线
            if (ChartFunction.IsCandle())
            {
                // 非跨周期画线且可以移动到未来时，不限制移动
                if (!IsCrossPeriodLine && canMoveToFuture)
                {
                    // Candle lines that are not cross-period and may move into the future are not
                    // restricted; all other candle lines are bounded by the cached candles.
                    return true;
                }

                return CandlePointCanMove(allPoints, deltaX);
            }

            //// 分时图
            var minX = allPoints.Min();
            // On trend charts the whole shape must stay inside the plot area horizontally; a
            // minimum X of 50 moved by -60 with a left edge of 0 is refused.
            var maxX = allPoints.Max();

            // 左右拖动 的数据超出绘图区域
            if (minX + deltaX < plotArea.Left || maxX + deltaX > plotArea.Right)
            {
                return false;
            }

            // 超出当前趋势的所有数据的最大宽度
            if (IsCrossPeriodLine || !canMoveToFuture)
            {
                // When the line may not reach the future, its right end is also bounded by the X
                // of the last cached trend reply.
                int count = ChartFunction.DataProvider.TrendDataCollection.GetCachedTrendRepliedData().Count - 1;
                double width = ChartFunction.DataProvider.TrendDataCollection.GetMouseXByIndex(count);

                if (maxX + deltaX > width)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Rebuilds the screen points from saved data and stores the outcome in CanDraw, which
        /// MakeHitTest checks before any hit test.
        /// </summary>
        public virtual bool XmlPointToKeyPoint(List<DateTime> allDateTimes, double firstScreenPointMouseX, DateTime firstScreenPointDate, int firstScreenPointInAllDataIndex)
        {
            try
            {
                // No axis data or no saved points leaves nothing to place.
                if (ChartFunction.GetXAxisCount() == 0 || XmlPointData.Count == 0)
                {
                    CanDraw = false;
                    return false;
                }

                // 清空KeyPoints
                KeyPoints.Clear();

                // KeyPoints was cleared just above, so each converter appends into an empty list.
                var retval = false;
                if (ChartFunction.IsCandle())
                {
                    if (IsCrossPeriodLine)
                    {
                        // 跨周期画线时判断
                        retval = CandleXmlPointToKeyPointCrossPeriod(allDateTimes, firstScreenPointMouseX, firstScreenPointDate, firstScreenPointInAllDataIndex);
                    }
                    else
                    {
                        retval = CandleXmlPointToKeyPoint(allDateTimes, firstScreenPointMouseX, firstScreenPointDate, firstScreenPointInAllDataIndex);
                    }
                }
                else
                {
                    retval = TrendXmlPointToKeyPoint();
                }

                // A failed conversion can leave some points in KeyPoints; setting CanDraw to false
                // marks them unusable.
                if (retval == false)
                {
                    CanDraw = false;
                    return false;
                }

                if (KeyPoints.Count == 0)
                {
                    CanDraw = false;
                    return false;
                }
                else
                {
                    // The derived ReSetKeyPoints decides the final value of CanDraw.
                    CanDraw = ReSetKeyPoints();
                }

                return CanDraw;
            }
            catch
            {
                // Any exception, including one from a null ChartFunction, disables drawing instead
                // of propagating.
                CanDraw = false;
                return false;
            }
        }

        /// <summary>
        ///     修正鼠标选点位置
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public Point FixMousePoint(Point point, bool canMoveToFuture = true)
        {
            // 遇到这种情况的时候:在数据没有加载出来的时候，通过键盘切换周期的时候会出现，chartfunction是没有赋值的
            if (ChartFunction == null)
            {
                return point;
            }

            var fixedPoint = point;

            // The chart snaps X first.
            fixedPoint.X = ChartFunction.FixPointX(point.X);

            // 判断是否在K线中画线
            if (ChartFunction.IsCandle())
            {
                // When IsCixiState is on and the chart is not a deputy chart, GetCixiPoint
                // receives the raw mouse point, and its result replaces both coordinates,
                // including the snapped X.
                if (DrawlineManager.GetInstance().IsCixiState && !ChartFunction.IsDeputyChart)
                {
                    // 磁吸状态下修正点的位置
                    fixedPoint = ChartFunction.GetCixiPoint(point);
                }

                ////跨周期画线
                if (IsCrossPeriodLine || canMoveToFuture == false)
                {
                    // 不能画到最后一根K线之后
                    var basePointMouseX = ChartFunction.GetMouseXByIndex(ChartFunction.GetXAxisCount() - 1);

                    // Cross-period lines and lines that may not reach the future cannot go past
                    // the last candle, so X is clamped to that candle's X.
                    if (fixedPoint.X > basePointMouseX)
                    {
                        fixedPoint.X = basePointMouseX;
                    }
                }
            }
            else
            {
                // 分时图当前所有历史数据的最右边
                // 跨周期画线
                if (IsCrossPeriodLine || canMoveToFuture == false)
                {
                    // Trend charts clamp to the X of the last cached reply, and fall back to the
                    // plot width when no replies are cached.
                    var trendReplies = ChartFunction.DataProvider.TrendDataCollection.GetCachedTrendRepliedData();
                    var maxWidth = ChartFunction.PlotAreaData().PlotAreaWidth;
                    if (trendReplies != null)
                    {
                        var count = trendReplies.Count - 1;
                        maxWidth = ChartFunction.DataProvider.TrendDataCollection.GetMouseXByIndex(count);
                    }

                    if (fixedPoint.X > maxWidth)
                    {
                        fixedPoint.X = maxWidth;
                    }
                }
            }

            return fixedPoint;
        }

        /// <summary>
        ///     关键点转换xml数据
        /// </summary>
        /// <param name="keyPointIndex">关键点index</param>
        public void KeyPointToXmlPoint(int keyPointIndex)
        {
            try
            {
                // Writes screen points back into saved data, either all of them (-1) or one index.
                // Nothing happens when there are no screen points.
                if (KeyPoints.Count == 0)
                {
                    return;
                }

                // 与蜡烛线对应的关键点数据不同
                if (ChartFunction.IsCandle())
                {
                    // 由于数据k线既有左边的下拉加载数据，也有右边的下拉加载数据，数据应该基于右边的最大K线数来计算所有的K线间隔宽度
                    double space = GetSingleKLineSpace();
                    // The returned base candle is the reference for converting X values into
                    // candle offsets.
                    var cachedDataTime = ChartFunction.GetAllCandleDateTimes(out var baseX, out var baseDt, out var baseIndex);

                    if (cachedDataTime.Count == 0)
                    {
                        return;
                    }

                    // The reference candle is the second-to-last cached one when there are
                    // several, otherwise the only one; GetKeyPointData relies on the same Count -
                    // 2 index.
                    int ptDateTimeIndex = cachedDataTime.Count - 1;

                    // 由于取消了回补数据的功能，导致了全部数据展开后的最后一个点x>0,时间为1/1/1的问题，导致价格的转化结果错误
                    if (cachedDataTime.Count > 1)
                    {
                        ptDateTimeIndex = cachedDataTime.Count - 2;
                    }

                    int pointDistance = ptDateTimeIndex - baseIndex;
                    // Reference X = baseX + space * (reference index - base index): base X 600 at
                    // index 50, 100 cached times and width 10 give index 98 and X 1080.
                    double allDataBaseX = baseX + (space * pointDistance);

                    // 基准点
                    double ptOpenPrice = ChartFunction.getYOpenPriceFromPoint(cachedDataTime[ptDateTimeIndex]);
                    // The new base point stores the reference time and its open price, with price
                    // -1. Its ExtraProperty is carried over from the previous base point when that
                    // one had entries.
                    KeyPointData xmlBasePoint = new KeyPointData(0, cachedDataTime[ptDateTimeIndex], -1, ptOpenPrice);
                    if (XmlBasePoint != null)
                    {
                        if (XmlBasePoint.ExtraProperty.Count > 0)
                        {
                            Dictionary<string, string> extraProperty = XmlBasePoint.ExtraProperty;
                            xmlBasePoint.ExtraProperty = extraProperty;
                        }
                    }

                    // Horizontal and profit/loss lines also save the current adjustment state,
                    // which GetFuQuanScale compares on load.
                    if ((this is GraphicsHorizonLine) || (this is GraphicsProfitLossbase))
                    {
                        string rightState = RightConverter.ToProtocolString(ChartFunction.DataProvider.CandleDataCollection.GetRightArgs().Status);
                        xmlBasePoint.FuquanState = rightState;
                    }

                    XmlBasePoint = xmlBasePoint;
                    // -1 rebuilds every saved point. The ExtraProperty dictionaries are collected
                    // first, because clearing XmlPointData would lose them, and are reattached by
                    // position.
                    if (keyPointIndex == -1)
                    {
                        // keyPoint需要多次用到，先保存起来，不然会导致ExtraProperty无法保存
                        List<Dictionary<string, string>> extraPropertys = new List<Dictionary<string, string>>();
                        foreach (var kp in XmlPointData)
                        {
                            extraPropertys.Add(kp.ExtraProperty);
                        }

                        XmlPointData.Clear();
                        var index = 0;
                        foreach (var keyPoint in KeyPoints)
                        {
                            // 获取点的日k线位置
                            KeyPointData kp = GetKeyPointData(keyPoint, allDataBaseX, space, cachedDataTime);
                            // Matching is by position: the i-th screen point gets the i-th old
                            // dictionary, and extra screen points get none.
                            if (extraPropertys.Count > index)
                            {
                                kp.ExtraProperty = extraPropertys[index];
                            }

                            index++;

                            XmlPointData.Add(kp);
                        }
                    }
                    else
                    {
                        // A single index replaces that saved point, or appends when the list is
                        // shorter. An index beyond KeyPoints does nothing.
                        if (KeyPoints.Count > keyPointIndex)
                        {
                            var keyPoint = KeyPoints[keyPointIndex];

                            // 获取点的日k线位置
                            var kp = GetKeyPointData(keyPoint, allDataBaseX, space, cachedDataTime);
                            if (XmlPointData.Count > keyPointIndex)
                            {
                                XmlPointData[keyPointIndex] = kp;
                            }
                            else
                            {
                                XmlPointData.Add(kp);
                            }
                        }
                    }
                }
                else
                {
                    // The trend base is the time of the last cached reply, or the default DateTime
                    // when nothing is cached.
                    var trendReplies = ChartFunction.DataProvider.TrendDataCollection.GetCachedTrendRepliedData();
                    DateTime pointTime = new DateTime();

                    if (trendReplies != null && trendReplies.Count > 0)
                    {
                        pointTime = trendReplies.Last().date_time;
                    }

                    var xmlBasePoint = new KeyPointData(0, pointTime, -1, -1);
                    XmlBasePoint = xmlBasePoint;
                    if (keyPointIndex == -1)
                    {
                        XmlPointData.Clear();
                        foreach (var keyPoint in KeyPoints)
                        {
                            var ptPrice = ChartFunction.GetYValueByMouseY(keyPoint.Y);
                            // Distance is the point's index minus the base time's index, so saved
                            // points are relative to the latest reply: base index 240 and mouse
                            // index 235 give -5. The open price is stored as 0.
                            var ptDateTimeIndex = ChartFunction.GetIndexByDatetime(pointTime);
                            int mouseIndex = ChartFunction.GetIndexByMouseX(keyPoint.X);
                            DateTime ptDateTime = ChartFunction.GetDateTimeByIndex(mouseIndex);
                            XmlPointData.Add(new KeyPointData(mouseIndex - ptDateTimeIndex, ptDateTime, ptPrice, 0));
                        }
                    }
                    else
                    {
                        if (KeyPoints.Count > keyPointIndex)
                        {
                            var keyPoint = KeyPoints[keyPointIndex];
                            var ptPrice = ChartFunction.GetYValueByMouseY(keyPoint.Y);
                            var ptDateTimeIndex = ChartFunction.GetIndexByDatetime(pointTime);
                            int mouseIndex = ChartFunction.GetIndexByMouseX(keyPoint.X);
                            DateTime ptDateTime = ChartFunction.GetDateTimeByIndex(mouseIndex);
                            var kp = new KeyPointData(mouseIndex - ptDateTimeIndex, ptDateTime, ptPrice, 0);
                            if (XmlPointData.Count > keyPointIndex)
                            {
                                XmlPointData[keyPointIndex] = kp;
                            }
                            else
                            {
                                XmlPointData.Add(kp);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError("画线关键点转成xml保存出错，" + ex.ToString());
                DrawLineToolInit.Instance.UploadException("画线", "KeyPointToXmlPoint", ex, "");
            }
        }

        /// <summary>
        ///     关键点转换xml数据,只计算keypoint的时间
        /// </summary>
        /// <param name="keyPointIndex">关键点index</param>
        public void KeyPointToXmlPointCrossPeriod(int keyPointIndex)
        {
            try
            {
                // Cross-period saving keeps absolute times with Distance 0, so the points can be
                // reloaded in another period.
                if (KeyPoints.Count == 0)
                {
                    return;
                }

                // 与蜡烛线对应的关键点数据不同
                if (ChartFunction.IsCandle())
                {
                    // The current adjustment state is stamped on every candle point, for
                    // GetFuQuanScale to compare on load.
                    string rightState = RightConverter.ToProtocolString(ChartFunction.DataProvider.CandleDataCollection.GetRightArgs().Status);

                    // 获取常量
                    var candles = ChartFunction.GetAllCandleDateTimes(out var baseX, out var baseDt, out var baseIndex);

                    // The X of the last candle lets GetCrossPeriodKeyPointData detect points lying
                    // to the right of the data.
                    var lastCandleIndex = ChartFunction.GetXAxisCount() - 1;
                    var lastPtMouseX = ChartFunction.GetMouseXByIndex(lastCandleIndex);
                    var kLineSpace = GetSingleKLineSpace();

                    if (keyPointIndex == -1)
                    {
                        XmlPointData.Clear();
                        foreach (var keyPoint in KeyPoints)
                        {
                            // baseDt and baseX serve as the known time and X from which candles
                            // are counted.
                            var candleType = GetCrossPeriodKeyPointData(keyPoint, lastPtMouseX, kLineSpace, baseDt, baseX, candles);
                            // One unresolved point discards all saved points rather than keeping a
                            // partial set.
                            if (candleType == null)
                            {
                                // 拖动后画线数据还没加载出来
                                XmlPointData.Clear();
                                return;
                            }

                            candleType.FuquanState = rightState;
                            XmlPointData.Add(candleType);
                        }
                    }
                    else
                    {
                        if (KeyPoints.Count > keyPointIndex)
                        {
                            var keyPoint = KeyPoints[keyPointIndex];
                            var kLACandleType = GetCrossPeriodKeyPointData(keyPoint, lastPtMouseX, kLineSpace, baseDt, baseX, candles);
                            if (kLACandleType == null)
                            {
                                // 拖动后画线数据还没加载出来
                                XmlPointData.Clear();
                                return;
                            }

                            kLACandleType.FuquanState = rightState;
                            if (XmlPointData.Count > keyPointIndex)
                            {
                                XmlPointData[keyPointIndex] = kLACandleType;
                            }
                            else
                            {
                                XmlPointData.Add(kLACandleType);
                            }
                        }
                    }
                }
                else
                {
                    if (keyPointIndex == -1)
                    {
                        XmlPointData.Clear();
                        foreach (var keyPoint in KeyPoints)
                        {
                            var ptPrice = ChartFunction.GetYValueByMouseY(keyPoint.Y);
                            // Trend points store the time under the mouse, the price from Y, and
                            // an open price of 0.
                            var ptDateTime = ChartFunction.GetDatetimeByMouseX(keyPoint.X);
                            XmlPointData.Add(new KeyPointData(0, ptDateTime, ptPrice, 0));
                        }
                    }
                    else
                    {
                        if (KeyPoints.Count > keyPointIndex)
                        {
                            var keyPoint = KeyPoints[keyPointIndex];
                            var ptPrice = ChartFunction.GetYValueByMouseY(keyPoint.Y);
                            var ptDateTime = ChartFunction.GetDatetimeByMouseX(keyPoint.X);
                            var kp = new KeyPointData(0, ptDateTime, ptPrice, 0);
                            if (XmlPointData.Count > keyPointIndex)
                            {
                                XmlPointData[keyPointIndex] = kp;
                            }
                            else
                            {
                                XmlPointData.Add(kp);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError("跨周期中关键点像素转化成XmlPointData出错，错误：" + ex.ToString());
                DrawLineToolInit.Instance.UploadException("画线", "KeyPointToXmlPointCrossPeriod", ex, "");
            }
        }

        /// <summary>
        ///     取得K线之间的间隔
        /// </summary>
        /// <returns></returns>
        public double GetSingleKLineSpace()
        {
            // The same slot width that every candle conversion above uses.
            return ChartFunction.GetStickInterval() + ChartFunction.GetStickWidth();
        }

        /// <summary>
        ///    绘制关键点序号
        /// </summary>
        /// <param name="drawingContext">The drawing context.</param>
        /// <param name="i">第几个点</param>
        /// <param name="pt">绘制位置</param>
        /// <param name="brush">画刷</param>
        public void DrawKeyPointIndex(DrawingContext drawingContext, int i, Point pt, Brush brush)
        {
            // The label is "#" followed by the number, for example "#2".
            FormattedText formattedText = DrawLineChartHelpers.GetFormattedText(string.Format("#{0}", i), brush, Theme.Fonts[FontKeys.Normal]);
            drawingContext.DrawText(formattedText, pt);
        }

        public KeyPointData GetOnlyPriceKeyPointData(KeyPointData pointData)
        {
            // Builds a point with the same price, pinned to the time at index 0 with distance 0.
            KeyPointData data = new KeyPointData();
            data.RealTime = ChartFunction.GetDateTimeByIndex(0);
            data.Price = pointData.Price;
            if(ChartFunction.IsCandle())
            {
                // Candle charts fetch the open price at that time so that later scaling matches
                // it; trend charts copy the open price unchanged.
                var yValue = ChartFunction.getYOpenPriceFromPoint(data.RealTime);
                data.OpenPrice = yValue;
            }
            else
            {
                data.OpenPrice = pointData.OpenPrice;
            }

            data.FuquanState = pointData.FuquanState;
            data.Distance = 0;
            return data;
        }

        /// <summary>
        ///    绘制关键点的文本标记
        /// </summary>
        /// <param name="drawingContext">The drawing context.</param>
        /// <param name="i">关键点序号</param>
        /// <param name="brush">画刷</param>
        /// <param name="digit">价格位数</param>
        /// <param name="firstPoint">The first point.</param>
        /// <param name="secondPoint">The second point.</param>
        public void DrawTextMark(DrawingContext drawingContext, int i, Brush brush, string digit, Point firstPoint, Point secondPoint)
        {
            string showPriceWithChinese = string.Empty;
            // The text depends on IsShowTextMark and SettingKeyPoints. Mark on while setting gives
            // number and price; mark off or unset gives the number only while setting, and empty
            // text otherwise; mark on outside setting gives only the price.
            if(IsShowTextMark.HasValue == true && IsShowTextMark.Value == true && SettingKeyPoints == true)
            {
                // 价格保留指定位数小数
                var price = ChartFunction.GetYValueByMouseY(firstPoint.Y);
                // The price comes from the first point's Y and uses the digit format string, so
                // "F2" gives two decimals.
                showPriceWithChinese = string.Format("#{0}：{1}", i, price.ToString(digit));
            }
            else if(IsShowTextMark.HasValue == false || IsShowTextMark.Value == false)
            {
                if(SettingKeyPoints == true)
                {
                    showPriceWithChinese = string.Format("#{0}", i);
                }
            }
            else if(IsShowTextMark.HasValue == true && IsShowTextMark.Value == true && SettingKeyPoints == false)
            {
                var price = ChartFunction.GetYValueByMouseY(firstPoint.Y);
                showPriceWithChinese = price.ToString(digit);
            }

            FormattedText formattedText = DrawLineChartHelpers.GetFormattedText(showPriceWithChinese, brush, Theme.Fonts[FontKeys.Smaller]);

            // The text is centred horizontally on the first point. It goes 5 units below the point
            // when the second point is higher on screen, and 5 units above it otherwise.
            if (secondPoint.Y < firstPoint.Y)
            {
                var ptStart = new Point(firstPoint.X - (formattedText.Width / 2), firstPoint.Y + 5.0);
                drawingContext.DrawText(formattedText, ptStart);
            }
            else
            {
                var ptStart = new Point(firstPoint.X - (formattedText.Width / 2), firstPoint.Y - formattedText.Height - 5.0);
                drawingContext.DrawText(formattedText, ptStart);
            }
        }

        /// <summary>
        /// 更新画刷和画笔
        /// </summary>
        public void UpdateBrushPen()
        {
            // Rebuilds every brush and pen from the current style values. The dotted pen here is
            // one unit thicker than the line, so a thickness of 1 gives 2. The hit-test pen is not
            // touched.
            _lineBrush = SolidColorBrushes.MakeOpacityBrush(LineBrushKey, LineOpacity);
            _linePen = Pens.CreateFrozenPen(_lineBrush, LineThickness, DrawlineUtil.GetDashStyle(DashLineType));
            _solidPen = Pens.CreateFrozenPen(_lineBrush, LineThickness);
            _dottedPen = Pens.CreateFrozenPen(_lineBrush, LineThickness + 1, DashStyles.Dot);
            _backgroundBrush = SolidColorBrushes.MakeOpacityBrush(BackgroundBrushKey, BackgroundOpacity);
        }
    }
}
