/*
 * Records a freehand stroke as one open path figure, adding line segments while the handle is
 * dragged, and keeps the stroke aligned with the chart as it zooms or scrolls. At creation it
 * stores the chart's pixel width per bar and its pixels per Y unit. ReSetKeyPoints later calls
 * ScaleTransform, which scales the path about the figure's start point by the ratio of the current
 * units to those stored ones. It then translates the path so that the start point lands on
 * _firstPoint. Dragging adds to the same translation, and the visibility computed after each reset
 * gates both drawing and hit testing.
 */
using Drawing.Abstraction.Interface;
using Privotec.DrawLineTool.Model;
using Privotec.DrawLineTool.Util;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Privotec.DrawLineTool.Graphics
{
    internal class GraphicsGraffitiLine : GraphicsCommon
    {
        /// <summary>
        /// Set by ReSetKeyPoints from whether the transformed path's bounds overlap the plot area;
        /// while it is false, Draw renders nothing and Contains reports no hit.
        /// </summary>
        private bool _currentVisible = true;

        public override int ID => (int)ToolType.Graffiti;

        public override string Name => "自由画线";

        /// <summary>
        /// 绘制自由线时的翻转值
        /// </summary>
        public bool InitOverTurnState { get; set; } = false;

        /// <summary>
        /// 绘制自由线初始化时的平均X单位（平均K线宽度）
        /// </summary>
        public double OriginXUnitWidth { get; set; }

        /// <summary>
        /// 绘制自由线初始化时的平均Y单位（平均x点数）
        /// </summary>
        public double OriginYUnitHeight { get; set; }

        /// <summary>
        /// 获取当前平均X单位（平均K线宽度）
        /// </summary>
        public double CurrentKlineWidth => this.GetXUnitWidth(this.ChartFunction);

        /// <summary>
        /// 获取当前平均Y单位（平均x点数）
        /// </summary>
        public double CurrentYHeight => this.GetYUnitHeight(this.ChartFunction);

        /// <summary>
        /// 变换组
        /// </summary>
        private TransformGroup _transformGroup = new TransformGroup();

        /// <summary>
        /// 缩放转换
        /// </summary>
        private ScaleTransform _scaleTransform = new ScaleTransform(1, 1);

        /// <summary>
        /// 位移转换
        /// </summary>
        private TranslateTransform _translateTransform = new TranslateTransform(0, 0);

        /// <summary>
        /// 自由线路径
        /// </summary>
        public PathGeometry GraffitiPath { get; set; } = new PathGeometry();

        /// <summary>
        /// 数据上一个点
        /// </summary>
        private Point _lastPoint;

        public GraphicsGraffitiLine() : this(new Point(), new Point(), DrawlineManager.GetInstance().CurrentFunc) { }

        public GraphicsGraffitiLine(Point start, Point end, DrawLineChartFunction cf) : base(start, end)
        {
            // A new segment is only appended once the pointer is at least LineThickness away from
            // this point, so the check starts from the figure's start.
            _lastPoint = start;

            var pathFigure = new PathFigure
            {
                StartPoint = start,
                IsClosed = false,
                IsFilled = false
            };
            this.GraffitiPath.Figures.Add(pathFigure);

            //变换对象
            this.InitOverTurnState = DrawLineToolInit.Instance.KLineAxisOverTurn;


            // A TransformGroup applies its children in order, so points are translated first and
            // then scaled about the start point; the translation is therefore in unscaled units,
            // which is why DragWholeDrawline and ScaleTransform divide by the scale.
            _transformGroup.Children.Add(_translateTransform);
            _transformGroup.Children.Add(_scaleTransform);

            this.GraffitiPath.Transform = _transformGroup;

            this.LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.Graffiti.LineBrushKey;
            this.LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.Graffiti.LineOpacity;
            this.LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.Graffiti.LineThickness;
            this.DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.Graffiti.DashLineType;

            // With no chart function the origin units keep their default of 0.
            if (cf != null)
            {
                this.OriginXUnitWidth = this.GetXUnitWidth(cf);
                this.OriginYUnitHeight = this.GetYUnitHeight(cf);
            }
        }

        public override void Draw(DrawingContext drawingContext)
        {

            if (!_currentVisible)
                return;

            drawingContext.DrawGeometry(null, this._linePen, GraffitiPath);

            // The bounds include the pen thickness; a stroke with any part crossing the plot area
            // marks the drawing shareable, and nothing here sets it back to false.
            var rect = GraffitiPath.GetRenderBounds(this._linePen);
            if (DrawlineUtil.IsRectCrossPlotArea(this.ChartFunction.PlotAreaData().GetPlotArea(), rect))
            {
                this.Shareable = true;
            }

            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            // A first point at (0,0) is treated as a drawing that has not been placed, so it is
            // never hit.
            if (this._firstPoint.X == 0 && this._firstPoint.Y == 0) return false;

            if (!this._currentVisible) return false;

            // The test is against the stroked outline, using the hit-test pen and an absolute
            // tolerance of LineHitTestWidth, so a click inside an area the stroke encloses misses.
            if (this.GraffitiPath.StrokeContains(this._hitTestPen, point, this.LineHitTestWidth, ToleranceType.Absolute))
            {
                return true;
            }

            return false;
        }

        public override void MoveHandleTo(Point point, int handleNumber)
        {
            //移动控制点
            //先判断控制点和当前鼠标的位置是否小于线条宽度，如果小于就不做移动操作
            if ((point - this._lastPoint).Length < this.LineThickness)
            {
                return;
            }
            _lastPoint = point;

            var figure = this.GraffitiPath.Figures[0];
            // Points are appended in the coordinates received, into the single figure the
            // constructor created; IsSmoothJoin makes each join stroke smoothly rather than as a
            // corner.
            figure.Segments.Add(new LineSegment(point, true) { IsSmoothJoin = true });

            // The second key point follows the latest accepted point, so the pair spans the
            // stroke's start and its current end.
            this._secondPoint = point;
            ReloadKeyPointsList();
        }

        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            //增加移动边界逻辑
            if (!CanMove(new System.Collections.Generic.List<double>() { this._firstPoint.X, this._secondPoint.X }, deltaX, true))
            {
                return;
            }

            // Y is flipped (-1) when the axis overturn now differs from its state at creation; if
            // both or neither are overturned, the two factors cancel to 1.
            var overTurnYScalc = DrawLineToolInit.Instance.KLineAxisOverTurn ? -1 : 1;
            var overTurnYScalf = this.InitOverTurnState ? -1 : 1;
            var interXScale = this.CurrentKlineWidth / this.OriginXUnitWidth;
            var intervalYScale = this.CurrentYHeight / this.OriginYUnitHeight * overTurnYScalc * overTurnYScalf;

            // Screen deltas are divided by the current scales because the translation is applied
            // before scaling; with ScaleX 2, a 10 px drag adds 5 to X, which the scale turns back
            // into 10 px.
            _translateTransform.X += deltaX / interXScale;
            _translateTransform.Y += deltaY / intervalYScale;

            //记录移动之后的起始位置
            this._firstPoint.X += deltaX;
            this._firstPoint.Y += deltaY;
            this._secondPoint.X += deltaX;
            this._secondPoint.Y += deltaY;

            this.ReloadKeyPointsList();
        }

        public override bool ReSetKeyPoints()
        {
            if (base.ReSetKeyPoints())
            {
                // ScaleTransform relies on the key points the base call has just recalculated,
                // since it positions the start point on _firstPoint.
                this.ScaleTransform();

                this._currentVisible = this.GraphicsInsidePlotArea();
                return true;
            }
            else
            {
                // A failed reset hides the stroke until a later reset succeeds.
                this._currentVisible = false;
            }

            return false;

        }


        /// <summary>
        /// 节点光标
        /// </summary>
        /// <param name="handleNumber"></param>
        /// <returns></returns>
        public override Cursor GetHandleCursor(int handleNumber)
        {
            // Handles 1 and 2 both show the move cursor; any other number falls back to the
            // default cursor.
            switch (handleNumber)
            {
                case 1:
                case 2:
                    {
                        return Cursors.SizeAll;
                    }
                default: return HelperFunctions.DefaultCursor;
            }
        }

        #region 画线线变换

        /// <summary>
        /// 获取X平均单位
        /// </summary>
        /// <param name="cf"></param>
        /// <returns></returns>
        private double GetXUnitWidth(DrawLineChartFunction cf)
        {
            // On candle charts one X unit is a stick plus its gap; otherwise it is the plot width
            // divided by the number of intervals between X scales, so 600 px over 61 scales gives
            // 10 px.
            if (cf.IsCandle())
            {
                return cf.GetStickInterval() + cf.GetStickWidth();
            }

            var allScalesCount = cf.DataProvider.TrendDataCollection.XAxisDataHandler.GetScalesCount();
            var unitWidth = cf.PlotAreaData().PlotAreaWidth / (allScalesCount - 1);
            return unitWidth;
        }

        /// <summary>
        /// 获取Y点数单位
        /// </summary>
        /// <param name="cf"></param>
        /// <returns></returns>
        private double GetYUnitHeight(DrawLineChartFunction cf)
        {
            // Returns pixels per Y-axis unit from the first range of the axis in use: the
            // indicator axis on a deputy chart, otherwise the candle or trend axis; 400 px over a
            // range of 50 to 70 gives 20.
            if (cf.IsDeputyChart)
            {
                var YaxisMax = cf.DataProvider.IndicatorCollection.GetYAxis().ranges[0].max;
                var YaxisMin = cf.DataProvider.IndicatorCollection.GetYAxis().ranges[0].min;
                double allHeight = cf.PlotAreaData().GetPlotArea().Height;
                return allHeight / (YaxisMax - YaxisMin);
            }
            else
            {
                if (cf.IsCandle())
                {
                    var YaxisMax = cf.DataProvider.CandleDataCollection.GetYAxis().ranges[0].max;
                    var YaxisMin = cf.DataProvider.CandleDataCollection.GetYAxis().ranges[0].min;
                    double allHeight = cf.PlotAreaData().GetPlotArea().Height;

                    return allHeight / (YaxisMax - YaxisMin);
                }
                else
                {
                    var YaxisMax = cf.DataProvider.TrendDataCollection.GetYAxis().ranges[0].max;
                    var YaxisMin = cf.DataProvider.TrendDataCollection.GetYAxis().ranges[0].min;
                    double allHeight = cf.PlotAreaData().PlotAreaHeight;

                    return allHeight / (YaxisMax - YaxisMin);
                }
            }
        }
        /// <summary>
        /// 变换
        /// </summary>
        private void ScaleTransform()
        {
            // The transform is reattached if it was cleared, so the shared scale and translate
            // objects stay in effect.
            if (this.GraffitiPath.Transform == null)
            {
                this.GraffitiPath.Transform = _transformGroup;
            }

            if (this.GraffitiPath != null && this.GraffitiPath.Figures.Count > 0 && this.GraffitiPath.Figures[0].Segments.Count > 0)
            {

                var overTurnYScalc = DrawLineToolInit.Instance.KLineAxisOverTurn ? -1 : 1;
                var overTurnYScalf = this.InitOverTurnState ? -1 : 1;
                var interXScale = this.CurrentKlineWidth / this.OriginXUnitWidth;
                var intervalYScale = this.CurrentYHeight / this.OriginYUnitHeight * overTurnYScalc * overTurnYScalf;

                // Scaling about the figure's start leaves that point fixed, so only the
                // translation decides where the stroke sits.
                _scaleTransform.CenterX = this.GraffitiPath.Figures[0].StartPoint.X;
                _scaleTransform.CenterY = this.GraffitiPath.Figures[0].StartPoint.Y;
                _scaleTransform.ScaleX = interXScale;
                _scaleTransform.ScaleY = intervalYScale;

                var centerPoit = this.GraffitiPath.Figures[0].StartPoint;
                //求出位移量 注意这个X轴坐标与Y轴是相反的
                var trX = _firstPoint.X - centerPoit.X;
                var trY = _firstPoint.Y - centerPoit.Y;

                _translateTransform.X = trX / interXScale;
                _translateTransform.Y = trY / intervalYScale;
            }
        }

        /// <summary>
        /// 图像不出图表边界
        /// </summary>
        /// <returns></returns>
        private bool GraphicsInsidePlotArea()
        {
            // Uses the bounds under the hit-test pen; the overlap test is strict, so bounds that
            // only touch an edge of the plot area count as outside.
            var wholeRect = this.GraffitiPath.GetRenderBounds(this._hitTestPen);
            var plotArea = this.ChartFunction.PlotAreaData().GetPlotArea();

            if (wholeRect.Left >= plotArea.Right || wholeRect.Right <= plotArea.Left)
            {
                return false;
            }

            if (wholeRect.Top >= plotArea.Bottom || wholeRect.Bottom <= plotArea.Top)
            {
                return false;
            }

            return true;
        }
        #endregion
    }
}
