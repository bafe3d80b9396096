/*
 * Base class for chart drawing tools: it turns mouse presses and moves on the chart canvas into
 * new drawings and walks each drawing through its click steps. A press goes through OnMouseDown to
 * StartMouseDown, which clamps and may snap the point via FixPoint. MouseDownStateChanged then
 * advances CurChartFunction.CurrentState, and the new state decides the action: the first click
 * creates a drawing with CreateGraphics and adds it, and later clicks store a key point of the
 * selected drawing. OnMouseMove drags the handle that matches the current state. CurChartFunction
 * must be set before any mouse handler runs. The shared DrawlineManager instance supplies the
 * continue, cross-period and Cixi modes.
 */
using System.Windows;
using System.Windows.Input;
using Drawing.Abstraction.Interface;
using Privotec.DrawLineTool;
using Privotec.DrawLineTool.DrawLineResources;
using Privotec.DrawLineTool.Graphics;
using Privotec.DrawLineTool.UIControl;
using Privotec.DrawLineTool.Util;

namespace Privotec.DrawLineTool.Model
{
    /// <summary>
    /// Tool的基类
    /// </summary>
    public abstract class Tool
    {
        protected Tool()
        {
        }

        /// <summary>
        /// Holds the last press point after FixPoint has adjusted it; it is set by StartMouseDown.
        /// </summary>
        public Point LastPoint { get; set; }
        /// <summary>
        /// Number of clicks a drawing takes. With 2 the drawing finishes after the second click,
        /// with 3 after the third, and any other value is treated as four clicks.
        /// </summary>
        public int HandleCount { get; set; } = 2;
        public ToolType CurToolType { get; set; } //当前工具栏类型
        /// <summary>
        /// Defaults to Arrow; subclasses such as NormalTool replace it in their constructor.
        /// </summary>
        public Cursor ToolCursor { get; set; } = Cursors.Arrow;
        public DrawLineChartFunction CurChartFunction { get; set; } // 当前的画图函数
        /// <summary>
        /// Default horizontal span, in canvas units, from the start of a new profit-loss drawing to
        /// its end point, before FixPoint clamps the end.
        /// </summary>
        private const double PROFITLOSSWIDTH = 350;

        //鼠标开始按下时的操作，对内部通用
        public Point StartMouseDown(MouseButtonEventArgs e)
        {
            // 记录点击时的鼠标点
            Point point = e.GetPosition(CurChartFunction.CurrentCanvas);
            // LastPoint and the first point of a new drawing are the adjusted point, not the raw
            // mouse position.
            LastPoint = FixPoint(point);
            return LastPoint;
        }

        /// <summary>
        /// 添加新图形
        /// </summary>
        /// <param name="point"></param>
        public GraphicsBase AddNewVisual(Point point)
        {
            // GetInstance may return null, in which case no toolbar is hidden.
            DrawlineHoverToolBarWindow.GetInstance()?.HideToolBar();
            // CreateGraphics returns null for a tool type it has no branch for, and the result is
            // used directly below, so every tool type that reaches here needs a branch there.
            var newGraphics = CreateGraphics(point);

            // ChartFunction is assigned before CorrectMouseY and the key-point conversions below
            // are called.
            newGraphics.ChartFunction = CurChartFunction;
            if (newGraphics is GraphicsProfitLossbase profitLossBase)
            {
                profitLossBase.CorrectMouseY();
            }
            // Marking the new drawing selected is what lets later clicks and moves find it with
            // GraphicsList.Find(item => item.IsSelected).
            newGraphics.IsSelected = true;
            // 添加跨周期画线以后，任何图形都可能为跨周期画线，需要设置
            // 对于classic来说，周期关于画线对象不关联，不需要单独处理
            if (DrawlineManager.GetInstance().EnableCrossPeriodDrawline &&
                !(CurToolType == ToolType.Graffiti))
            {
                // Index 0 stores the first key point. The cross-period path also records the
                // source period ID from the chart's current period. Graffiti always takes the
                // plain path, even when cross-period drawing is enabled.
                newGraphics.IsCrossPeriodLine = true;
                newGraphics.KeyPointToXmlPointCrossPeriod(0);

                newGraphics.SourcePeriodID = CurChartFunction.GetPeriod().GetRealId().ToString();
            }
            else
            {
                newGraphics.IsCrossPeriodLine = false;
                newGraphics.KeyPointToXmlPoint(0);

            }
            // The drawing joins the chart's list and is redrawn before it is returned to the
            // caller.
            CurChartFunction.GraphicsList.Add(newGraphics); // 将创建好的图形保存到图形区域	
            CurChartFunction.RefreshDrawing();
            return newGraphics;
        }

        /// <summary>
        /// 默认的鼠标按下操作
        /// </summary>
        /// <param name="e"></param>
        public virtual void OnMouseDown(MouseButtonEventArgs e)
        {
            // The state changes before it is tested, so each branch below reacts to the state the
            // press has just moved into. Example with HandleCount 3 outside continue mode: click 1
            // moves ButtonClickNotStart to Drawing and creates the drawing; click 2 moves to
            // DrawingThirdPoint and stores key point 1; click 3 completes to OverAndSelected and
            // stores key point -1.
            Point startMouseDown = StartMouseDown(e);
            MouseDownStateChanged();
            if (CurChartFunction.CurrentState == DrawLineState.Drawing)
            {
                AddNewVisual(startMouseDown);
            }
            else if (CurChartFunction.CurrentState == DrawLineState.DrawingThirdPoint)
            {
                // Key point indices run one below the handle numbers that OnMouseMove drags: the
                // second point, handle 2, is stored as index 1.
                var selectGraphcis = CurChartFunction.GraphicsList.Find(item => item.IsSelected);
                if (selectGraphcis != null)
                {
                    if (selectGraphcis.IsCrossPeriodLine)
                    {
                        selectGraphcis.KeyPointToXmlPointCrossPeriod(1);
                    }
                    else
                    {
                        selectGraphcis.KeyPointToXmlPoint(1);
                    }
                }
            }
            else if (CurChartFunction.CurrentState == DrawLineState.DrawingFourthPoint)
            {
                // This state is entered on the third click of a four-click tool, and the third
                // point is stored as index 2.
                var selectGraphics = CurChartFunction.GraphicsList.Find(item => item.IsSelected);
                if (selectGraphics != null)
                {
                    if (selectGraphics.IsCrossPeriodLine)
                    {
                        selectGraphics.KeyPointToXmlPointCrossPeriod(2);
                    }
                    else
                    {
                        selectGraphics.KeyPointToXmlPoint(2);
                    }
                }
            }
            else if (CurChartFunction.CurrentState == DrawLineState.OverAndSelected || (CurChartFunction.CurrentState == DrawLineState.ButtonClickNotStart && DrawlineManager.GetInstance().IsContinueState))
            {
                //一次画图结束，此时Button未点击时
                var selectedGraphics = CurChartFunction.GraphicsList.Find(item => item.IsSelected);
                // Reached on the final click, either in OverAndSelected after DrawlineCompleted or
                // in ButtonClickNotStart when continue mode loops back. In both cases -1 is passed
                // instead of a handle index.
                if (selectedGraphics != null)
                {
                    if (selectedGraphics.IsCrossPeriodLine)
                    {
                        selectedGraphics.KeyPointToXmlPointCrossPeriod(-1);
                    }
                    else
                    {
                        selectedGraphics.KeyPointToXmlPoint(-1);
                    }
                }
            }
        }

        /// <summary>
        /// 默认的鼠标离开操作
        /// </summary>
        /// <param name="e"></param>
        public virtual void OnMouseUp(MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// 鼠标移动操作
        /// </summary>
        /// <param name="e"></param>
        public virtual void OnMouseMove(ChartEventArgs e)
        {
            // point is null when RealEventArgs is not a MouseEventArgs; the casts to Point below
            // expect a mouse event.
            var point = (e.RealEventArgs as MouseEventArgs)?.GetPosition(CurChartFunction.CurrentCanvas);
            // In any drawing state, the active handle of the selected drawing follows the mouse,
            // and the chart is redrawn on each move.
            if (CurChartFunction.CurrentState == DrawLineState.Drawing || CurChartFunction.CurrentState == DrawLineState.DrawingThirdPoint || CurChartFunction.CurrentState == DrawLineState.DrawingFourthPoint)
            {
                var selectGraphcis = CurChartFunction.GraphicsList.Find(item => item.IsSelected);
                if (null == selectGraphcis)
                {
                    return;
                }
                else
                {
                    // Handle 2 is dragged in Drawing, 3 in DrawingThirdPoint and 4 in
                    // DrawingFourthPoint, which matches the point that the next click will fix.
                    int handleNumber = 2;
                    switch (CurChartFunction.CurrentState)
                    {
                        case DrawLineState.DrawingThirdPoint:
                            handleNumber = 3;
                            break;
                        case DrawLineState.DrawingFourthPoint:
                            handleNumber = 4;
                            break;
                    }
                    selectGraphcis.MoveHandleTo((Point)point, handleNumber);
                    CurChartFunction.RefreshDrawing();
                }
            }
            //一次画图结束时，根据条件判断画出刺猬紫线
            if (CurChartFunction.CurrentState == DrawLineState.ButtonClickNotStart && DrawlineManager.GetInstance().IsCixiState)
            {
                // Between drawings in Cixi state, DrawCiXiLine is called with false as its second
                // argument. FixPoint calls it with the point alone.
                CurChartFunction.DrawCiXiLine((Point)point, false);
            }

        }
        /// <summary>
        /// 只有点击画线才更改画线的状态，双击不会
        /// </summary>
        public virtual void MouseDownStateChanged() //鼠标按下操作的状态改变，子类根据不同的情况进行改写
        {
            // Two state machines. Outside continue mode, the final click calls DrawlineCompleted,
            // which ends in OverAndSelected and switches the tool to Pointer. In continue mode,
            // the final click returns to ButtonClickNotStart, so the next press starts another
            // drawing with the same tool.
            if (!DrawlineManager.GetInstance().IsContinueState)
            {
                if (CurChartFunction.CurrentState == DrawLineState.ButtonClickNotStart)//点击后第一次鼠标点击
                {
                    CurChartFunction.CurrentState = DrawLineState.Drawing;
                }
                else if (CurChartFunction.CurrentState == DrawLineState.Drawing)//第二次鼠标点击
                {
                    // Only a two-click tool finishes here; other tools move on to the third point.
                    if (HandleCount == 2)
                    {
                        DrawlineCompleted();
                    }
                    else
                    {
                        CurChartFunction.CurrentState = DrawLineState.DrawingThirdPoint;
                    }
                }
                else if (CurChartFunction.CurrentState == DrawLineState.DrawingThirdPoint)
                {
                    // A three-click tool finishes here; any other HandleCount goes on to a fourth
                    // point.
                    if (HandleCount == 3)
                    {
                        DrawlineCompleted();
                    }
                    else
                    {
                        CurChartFunction.CurrentState = DrawLineState.DrawingFourthPoint;
                    }
                }
                else if (CurChartFunction.CurrentState == DrawLineState.DrawingFourthPoint)
                {
                    DrawlineCompleted();
                }
                else if (CurChartFunction.CurrentState == DrawLineState.OverAndSelected) //一次画图结束后单击鼠标更改状态
                {
                    // A click after a finished drawing clears the state to None, and OnMouseDown
                    // then does nothing more for that press.
                    CurChartFunction.CurrentState = DrawLineState.None;
                }
            }
            else
            {
                // Continue mode deselects every drawing on the first click, so the Find calls in
                // OnMouseDown and OnMouseMove pick up only the drawing about to be created.
                if (CurChartFunction.CurrentState == DrawLineState.ButtonClickNotStart)//点击后第一次鼠标点击
                {
                    //即将开始画线时，将所有图形的选中状态设置为False
                    for (int i = 0; i < CurChartFunction.GraphicsList.Count; i++)
                    {
                        CurChartFunction.GraphicsList[i].IsSelected = false;
                    }
                    CurChartFunction.CurrentState = DrawLineState.Drawing;
                }
                else if (CurChartFunction.CurrentState == DrawLineState.Drawing)//第二次鼠标点击
                {
                    if (HandleCount == 2)
                    {
                        // Finishing here returns to ButtonClickNotStart without calling
                        // DrawlineCompleted, so the manager's tool type is left as it is.
                        CurChartFunction.CurrentState = DrawLineState.ButtonClickNotStart;
                    }
                    else
                    {
                        CurChartFunction.CurrentState = DrawLineState.DrawingThirdPoint;
                    }
                }
                else if (CurChartFunction.CurrentState == DrawLineState.DrawingThirdPoint)
                {
                    if (HandleCount == 3)
                    {
                        CurChartFunction.CurrentState = DrawLineState.ButtonClickNotStart;
                    }
                    else
                    {
                        CurChartFunction.CurrentState = DrawLineState.DrawingFourthPoint;
                    }
                }
                else if (CurChartFunction.CurrentState == DrawLineState.DrawingFourthPoint)
                {
                    CurChartFunction.CurrentState = DrawLineState.ButtonClickNotStart;
                }
            }
        }
        /// <summary>
        /// 鼠标双击
        /// </summary>
        /// <param name="e"></param>
        public virtual void OnMouseDoubleClick(ChartEventArgs e)
        {
        }

        /// <summary>
        /// 将高出坐标轴范围的点修改到范围内
        /// </summary>
        /// <param name="point"></param>
        private Point FixPoint(Point point, bool needCixi = true)
        {
            // Steps: clamp the point inside the plot rectangle, optionally snap it with
            // GetCixiPoint, adjust X with FixPointX, then cap X at the last bar when cross-period
            // drawing is on or the tool is RegressionTrend. Example with Left 0 and Right 500: X
            // -10 becomes 1 and X 600 becomes 498. Y is clamped the same way against Top and
            // Bottom.
            var rect = this.CurChartFunction.PlotAreaData().GetPlotArea();
            //  超出X轴，使其按照坐标轴的边界停止，不再继续增加
            if (point.X < rect.Left)
            {
                point.X = rect.Left + 1;
            }
            else if (point.X > rect.Right)
            {
                point.X = rect.Right - 2;
            }
            // 超出Y轴，同样的
            if (point.Y < rect.Top)
            {
                point.Y = rect.Top + 1;
            }
            else if (point.Y > rect.Bottom)
            {
                point.Y = rect.Bottom - 2;
            }

            // needCixi is false only for the profit-loss end points in CreateGraphics, so those
            // points are not snapped and draw no Cixi line.
            if (DrawlineManager.GetInstance().IsCixiState & needCixi)
            {
                point = CurChartFunction.GetCixiPoint(point);
                CurChartFunction.DrawCiXiLine(point);
            }
            // 修正y轴和x轴的值
            point.X = CurChartFunction.FixPointX(point.X);

            // Year 1 is the year of default(DateTime) and DateTime.MinValue. A date with that year
            // moves X to the plot area width.
            if (CurChartFunction.GetDatetimeByMouseX(point.X).Year == 1)
            {
                point.X = CurChartFunction.PlotAreaData().PlotAreaWidth;
            }

            // Graffiti is never capped here. Cross-period drawings and regression trends cannot be
            // placed past the last bar. Example: if the last bar's index maps to X 480, a press at
            // X 495 is moved to 480.
            if ((DrawlineManager.GetInstance().EnableCrossPeriodDrawline || this.CurToolType == ToolType.RegressionTrend) && this.CurToolType != ToolType.Graffiti)
            {
                double maxXCoordinate;
                if (CurChartFunction.IsCandle())
                {
                    maxXCoordinate = CurChartFunction.GetMouseXByIndex(CurChartFunction.GetXAxisCount() - 1);
                }
                else
                {
                    // Non-candle charts use the last index of the cached trend data. When there is
                    // no cache, the cap falls back to the plot area width.
                    var trendReplyDatas = CurChartFunction.DataProvider.TrendDataCollection.GetCachedTrendRepliedData();
                    if (trendReplyDatas != null)
                    {
                        var lastIndex = (trendReplyDatas).Count - 1;
                        maxXCoordinate = CurChartFunction.DataProvider.TrendDataCollection.GetMouseXByIndex(lastIndex);
                    }
                    else
                    {
                        maxXCoordinate = CurChartFunction.PlotAreaData().PlotAreaWidth;
                    }
                }

                if (point.X > maxXCoordinate)
                {
                    point.X = maxXCoordinate;
                }
            }

            return point;
        }



        /// <summary>
        /// 根据传入点，创建新图形
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        private GraphicsBase CreateGraphics(Point point)
        {
            // This uses DrawlineManager's current chart function, not CurChartFunction, to size
            // the initial offset and to build graffiti.
            DrawLineChartFunction drawLineChartFunction = DrawlineManager.GetInstance().CurrentFunc;
            // count is the initial offset of the second point: 5 by default, or one stick interval
            // plus the stick width on candle charts (interval 2 and width 6 give 8). Line,
            // PathLine, ArrowLine, Lang3Line, Lang5Line and Lang8Line use a fixed 5 instead.
            double count = 5;
            if (drawLineChartFunction.IsCandle())
            {
                count = drawLineChartFunction.GetStickInterval() + drawLineChartFunction.GetStickWidth();
            }
            GraphicsBase graphicsBase = null;
            if (CurToolType == ToolType.HalfLine)//射线
            {
                graphicsBase = new GraphicsHalfLine(point, new Point(point.X + count, point.Y + count));
            }
            else if (CurToolType == ToolType.Line)//直线
            {
                graphicsBase = new GraphicsLine(point, new Point(point.X + 5, point.Y + 5));
            }
            else if (CurToolType == ToolType.PathLine)//趋势线
            {
                graphicsBase = new GraphicsPathLine(point, new Point(point.X + 5, point.Y + 5));
            }
            else if (CurToolType == ToolType.PeriodLine)//周期线
            {
                graphicsBase = new GraphicsPeriodLine(point, new Point(point.X + count, point.Y + count));
            }
            else if (CurToolType == ToolType.StraightLine)//射线
            {
                graphicsBase = new GraphicsStraightLine(point, new Point(point.X + count, point.Y + count));
            }
            else if (CurToolType == ToolType.TimeRuler)//时间尺
            {
                graphicsBase = new GraphicsTimeRuler(point, new Point(point.X + count, point.Y + count));
            }
            else if (CurToolType == ToolType.ArrowLine)//箭头线
            {
                graphicsBase = new GraphicsArrowLine(point, new Point(point.X + 5, point.Y + 5));
            }
            else if (CurToolType == ToolType.Lang3Line)//三浪
            {
                graphicsBase = new Graphics3LangLine(point, new Point(point.X + 5, point.Y + 5));
            }
            else if (CurToolType == ToolType.Lang5Line)//5浪
            {
                graphicsBase = new Graphics5LangLine(point, new Point(point.X + 5, point.Y + 5));
            }
            else if (CurToolType == ToolType.Lang8Line)//周浪
            {
                graphicsBase = new Graphics8LangLine(point, new Point(point.X + 5, point.Y + 5));
            }
            else if (CurToolType == ToolType.AmplitudeRuler)//幅度尺
            {
                graphicsBase = new GraphicsAmplitudeRuler(point, new Point(point.X + count, point.Y + count));
            }
            else if (CurToolType == ToolType.JiangEnAngleLine)//江恩角度线
            {
                graphicsBase = new GraphicsJiangEnAngleLine(point, new Point(point.X + count, point.Y + count));
            }
            else if (CurToolType == ToolType.SpeedResistance)//速度阻力线
            {
                graphicsBase = new GraphicsSpeedResistance(point, new Point(point.X + count, point.Y + count));
            }
            else if (CurToolType == ToolType.GoldenSectionLine)//黄金分割线
            {
                graphicsBase = new GraphicsGoldenSectionLine(point, new Point(point.X + count, point.Y + count));
            }
            else if (CurToolType == ToolType.FibPeriodLine)//黄金周期线
            {
                graphicsBase = new GraphicsFibPeriodLine(point, new Point(point.X + count, point.Y + count));
            }
            else if (CurToolType == ToolType.TargetMeasureLine)//目标测量线
            {
                graphicsBase = new GraphicsTargetMeasureLine(point, new Point(point.X + count, point.Y + count));
            }
            else if (CurToolType == ToolType.ResistanceArchLine)//阻力弧线
            {
                graphicsBase = new GraphicsResistanceArchLine(point, new Point(point.X + count, point.Y + count));
            }
            else if (CurToolType == ToolType.TrueCircle)//正圆线
            {
                graphicsBase = new GraphicsTrueCircle(point, new Point(point.X + count, point.Y + count));
            }
            else if (CurToolType == ToolType.AndrewPichforkLine)//安德鲁音叉线
            {
                // Several three-point tools start with the second point level with the first and
                // the third point at (-1, -1). OnMouseMove moves handle 3 only once
                // DrawingThirdPoint is reached.
                graphicsBase = new GraphicsAndrewPichForkLine(point, new Point(point.X + count, point.Y), new Point(-1, -1));
            }
            else if (CurToolType == ToolType.ArrowMarkDown)//下跌箭头
            {
                // Marker and text tools take an empty string and the press point, and some also
                // take a second point offset by a fixed 30 or 10.
                graphicsBase = new GraphicsArrowMarkDown(string.Empty, point);
            }
            else if (CurToolType == ToolType.ArrowMarker)//箭头线
            {
                graphicsBase = new GraphicsArrowMarker(string.Empty, point, new Point(point.X + 30, point.Y + 30));
            }
            else if (CurToolType == ToolType.ArrowMarkUp)//上涨箭头
            {
                graphicsBase = new GraphicsArrowMarkUp(string.Empty, point);
            }
            else if (CurToolType == ToolType.Callout)//信息注释
            {
                graphicsBase = new GraphicsCallout(string.Empty, point, new Point(point.X + 10, point.Y + 10));
            }
            else if (CurToolType == ToolType.ChannelLine)//轨道线
            {
                graphicsBase = new GraphicsChannelLine(point, new Point(point.X + count, point.Y), new Point(-1, -1));
            }
            else if (CurToolType == ToolType.FenceLine)//栅栏线
            {
                graphicsBase = new GraphicsFenceLine(point, new Point(point.X + count, point.Y), new Point(-1, -1));
            }
            else if (CurToolType == ToolType.ParallelLine)//平行线
            {
                graphicsBase = new GraphicsParallelLine(point, new Point(point.X + count, point.Y), new Point(-1, -1));
            }
            else if (CurToolType == ToolType.Text)//文字
            {
                graphicsBase = new GraphicsText(string.Empty, point);
            }
            else if (CurToolType == ToolType.HorizonLine)//水平线
            {
                graphicsBase = new GraphicsHorizonLine(point);
            }
            else if (CurToolType == ToolType.VerticalLine)//垂直线
            {
                graphicsBase = new GraphicsVerticalLine(point);
            }
            else if (CurToolType == ToolType.WaveRuler)//军情尺
            {
                graphicsBase = new GraphicsWaveRuler(point, new Point(point.X + count, point.Y + count), new Point(-1, -1));
            }
            else if (CurToolType == ToolType.Rectangle)//矩形
            {
                // Rectangle, ellipse and box take corner coordinates rather than points.
                graphicsBase = new GraphicsRectangle(point.X, point.Y, point.X + count, point.Y + count);
            }
            else if (CurToolType == ToolType.Ellipse)//椭圆，反正都是方形
            {
                graphicsBase = new GraphicsEllipse(point.X, point.Y, point.X + count, point.Y + count);
            }
            else if (CurToolType == ToolType.NewBoxLine)//箱子,反正都是方形
            {
                graphicsBase = new GraphicsNewBoxLine(point.X, point.Y, point.X + count, point.Y + count);
            }
            else if (CurToolType == ToolType.RegressionTrend)//回归趋势线
            {
                graphicsBase = new GraphicsRegressionTrend(point, new Point(point.X + count, point.Y));
            }
            else if (CurToolType == ToolType.Graffiti)//涂鸦
            {
                // Graffiti starts with both points at the press point and also receives the chart
                // function.
                graphicsBase = new GraphicsGraffitiLine(point, point, drawLineChartFunction);
            }
            else if (CurToolType == ToolType.PercentageLine)//百分比线
            {
                graphicsBase = new GraphicsPercentageLine(point, new Point(point.X + count, point.Y));
            }
            else if (CurToolType == ToolType.Triangle)//Triangle 三角形
            {
                graphicsBase = new GraphicsTriangle(point, new Point(point.X + count, point.Y), new Point(-1, -1));
            }
            else if (CurToolType == ToolType.BullProfitLine)//Bull Profit Loss 多头盈亏比例线
            {
                // Profit-loss drawings place their end PROFITLOSSWIDTH to the right, clamped by
                // FixPoint without Cixi snapping. If the clamped end is less than one stick
                // (interval plus width) past the start, the start moves left by one stick.
                // Example: with a stick of 10, a start at 495 and the end clamped to 498, the gap
                // of 3 is below 10, so the start becomes 485.
                var endPoint = new Point(point.X + PROFITLOSSWIDTH, point.Y);
                endPoint = FixPoint(endPoint, false);
                var width = drawLineChartFunction.GetStickInterval() + drawLineChartFunction.GetStickWidth();
                if (endPoint.X - point.X < width)//调整起始点
                {
                    point.X = point.X - width;
                }
                graphicsBase = new GraphicsBullProfitLossLine(point, endPoint);
            }
            else if (CurToolType == ToolType.BearProfitLine)//Bear Profit Loss 空头盈亏比例线
            {
                // Same sizing as the bull case.
                var endPoint = new Point(point.X + PROFITLOSSWIDTH, point.Y);
                endPoint = FixPoint(endPoint, false);
                var width = drawLineChartFunction.GetStickInterval() + drawLineChartFunction.GetStickWidth();
                if (endPoint.X - point.X < width)//调整起始点
                {
                    point.X = point.X - width;
                }
                graphicsBase = new GraphicsBearProfitLossLine(point, endPoint);
            }
            else if (CurToolType == ToolType.FlagChannelLine)//Flag Channel Line趋势线
            {
                // The flag channel starts with both its third and fourth points at (-1, -1).
                graphicsBase = new GraphicsFlagChannelLine(point, new Point(point.X + count, point.Y + count), new Point(-1, -1), new Point(-1, -1));
            }
            // The result is null when no branch matches CurToolType.
            return graphicsBase;
        }

        //完成画图后的操作
        private void DrawlineCompleted()
        {
            // The finished drawing stays selected in OverAndSelected, and the manager's tool
            // resets to Pointer, so the next press selects instead of drawing again.
            CurChartFunction.CurrentState = DrawLineState.OverAndSelected;
            DrawlineManager.GetInstance().UnCheckZiZhuButton("");
            DrawlineManager.GetInstance().ToolType = ToolType.Pointer;
        }



    }
}
