/*
 * Draws a percentage retracement tool between two anchor points: the second anchor's Y gives the
 * base price and the first anchor's Y gives the end price. Each checked level in LineConfigs sits
 * at the base price plus or minus its Scale times the price gap. Draw recomputes every checked
 * level's price and Y in place on LineConfigs, then copies them with a base entry into
 * _percentageLinePoints sorted by Y, and uses that list for the visibility test and the coloured
 * bands. The level lines and labels are then drawn from LineConfigs itself, so they rely on the
 * values Draw has just written there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Privotec.DrawLineTool.Model;
using Privotec.DrawLineTool.UI;
using Privotec.DrawLineTool.Util;

namespace Privotec.DrawLineTool.Graphics
{
    /// <summary>
    /// 百分比回撤线
    /// </summary>
    public class GraphicsPercentageLine : GraphicsMultiScaleLinesBase
    {
        public override int ID { get; } = (int)ToolType.PercentageLine;
        public override string Name { get; } = "百分比回撤线";
        /// <summary>
        /// Price at the second anchor; every level is measured from it, and its label always reads
        /// 0.00%.
        /// </summary>
        private double _basePrice;
        /// <summary>
        /// Price at the first anchor; it decides which way levels move from the base and the sign
        /// of their labels.
        /// </summary>
        private double _endPrice;
        /// <summary>
        /// Absolute price gap between the anchors, so a level with Scale 1 lands exactly on the end
        /// price.
        /// </summary>
        private double _diffPrice;
        /// <summary>
        /// Copies of the checked levels plus the base entry, rebuilt on every Draw and sorted by Y.
        /// </summary>
        private List<LinePropertyConfig> _percentageLinePoints = new List<LinePropertyConfig>();


        public GraphicsPercentageLine() : this(new Point(), new Point())
        {
        }

        public GraphicsPercentageLine(Point basePoint, Point secondPoint) : base(basePoint, secondPoint)
        {
            this.LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.PercentageLine.LineBrushKey;
            this.LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.PercentageLine.LineOpacity;
            this.LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.PercentageLine.LineThickness;
            this.IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.PercentageLine.IsShowTextMark;
            this.IsExtendLeftLine = NewLinePropertyManger.NewDrawlineDefaultProperty.PercentageLine.IsExtendLeftLine;
            this.IsExtendRightLine = NewLinePropertyManger.NewDrawlineDefaultProperty.PercentageLine.IsExtendRightLine;
            // The shared defaults are filled on first use, so a new tool always starts with a set
            // of levels.
            if (NewLinePropertyManger.NewDrawlineDefaultProperty.PercentageLine.LinePropertyConfigs.Count == 0)
                NewLinePropertyManger.NewDrawlineDefaultProperty.PercentageLine.InitLinePropertyConfigs();
            this.SetDefaultValue(NewLinePropertyManger.NewDrawlineDefaultProperty.PercentageLine.LinePropertyConfigs);
        }
        #region Draw+4 ++
        public override void Draw(DrawingContext drawingContext)
        {
            // With no horizontal extension the tool covers only the anchor span, so it is skipped
            // when that span lies outside the plot.
            if (!IsExtendLeftLine && !IsExtendRightLine && FixedGraphicsIsOutArea(_firstPoint, _secondPoint))
            {
                return;
            }
            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            // When the lines extend only to the left, nothing can show if both anchors are left of
            // the plot; the next check mirrors this for the right.
            if (IsExtendLeftLine && !IsExtendRightLine && _firstPoint.X < plotArea.Left && _secondPoint.X < plotArea.Left)
            {
                return;
            }

            if (!IsExtendLeftLine && IsExtendRightLine && _firstPoint.X > plotArea.Right && _secondPoint.X > plotArea.Right)
            {
                return;
            }
            // Prices are recomputed from the anchors' screen Y on every draw, so the levels follow
            // the current vertical scale.
            _basePrice = ChartFunction.GetYValueByMouseY(_secondPoint.Y);
            _endPrice = ChartFunction.GetYValueByMouseY(_firstPoint.Y);
            _diffPrice = Math.Abs(_endPrice - _basePrice);
            _percentageLinePoints.Clear();
            //基础点坐标
            _percentageLinePoints.Add(new LinePropertyConfig { Index = 0, Brushkey = "", IsChecked = true, FirstPoint = _secondPoint, Opacity = 0 });
            // Order matters: the levels get their Y here before AddLinePoint copies them.
            UpdateCheckedLineConfigPoint();
            AddLinePoint();
            //判断测量线是否部分超出屏幕
            double minLineY = _percentageLinePoints[0].FirstPoint.Y;
            double maxLineY = _percentageLinePoints[_percentageLinePoints.Count - 1].FirstPoint.Y;
            if (minLineY > maxLineY)
            {
                if (minLineY <= plotArea.Top || maxLineY >= plotArea.Bottom)
                {
                    return;
                }
            }
            else
            {
                if (maxLineY <= plotArea.Top || minLineY >= plotArea.Bottom)
                {
                    return;
                }
            }
            double leftX = 0;
            double rightX = 0;
            GetHorizontalExtendPoint(_firstPoint, _secondPoint, plotArea, out leftX, out rightX);
            this.drawLines(drawingContext, leftX, rightX);
            //核心点位围绕终点位置
            if (SettingKeyPoints)
            {
                DrawKeyPointIndex(drawingContext, 1, new Point(_firstPoint.X - 15, _firstPoint.Y + 6), _lineBrush);
                DrawKeyPointIndex(drawingContext, 2, new Point(_secondPoint.X + 5, _secondPoint.Y + 6), _lineBrush);
            }
            this.Shareable = true;
            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            // Hit-tests the segment between the anchors, then the base line across the same
            // extended span that Draw uses, and finally the level lines.
            if (this.IsContainsPoint(point, _firstPoint, _secondPoint))
            {
                return true;
            }
            else
            {
                double leftX = 0;
                double rightX = 0;
                GetHorizontalExtendPoint(_firstPoint, _secondPoint, ChartFunction.PlotAreaData().GetPlotArea(), out leftX, out rightX);
                Point startPos = new Point(leftX, _secondPoint.Y);
                Point endPos = new Point(rightX, _secondPoint.Y);
                if (this.IsContainsPoint(point, startPos, endPos))
                {
                    return true;
                }
            }
            return IsMultiHorizonLineContains(point, false);
        }

        public override void ResetDefaultValue()
        {
            // A fresh model is initialized so the reset uses its freshly built levels rather than
            // the shared default object the constructor reads.
            Model.PercentageLine tempLine = new Model.PercentageLine();
            tempLine.InitLinePropertyConfigs();
            this.SetDefaultValue(tempLine.LinePropertyConfigs);
        }

        private void UpdateCheckedLineConfigPoint()
        {
            foreach (LinePropertyConfig item in LineConfigs)
            {
                if (item != null && item.IsChecked)
                {
                    double lineValue;
                    // Levels move from the base toward the end price. Example: with base 100, end
                    // 80 and Scale 0.5, the gap is 20 and the level is 100 - 10 = 90; with base 80
                    // and end 100, the same Scale gives 80 + 10 = 90.
                    if (_basePrice > _endPrice)
                    {
                        lineValue = _basePrice - _diffPrice * item.Scale;
                    }
                    else
                    {
                        lineValue = _basePrice + _diffPrice * item.Scale;
                    }
                    double y;
                    // Each level's Y and price are written back onto the LineConfigs entry;
                    // DrawLinearGradientBrush reads them later in the same Draw.
                    ChartFunction.GetMouseYbyYValue(lineValue, out y);
                    Point p = new Point(_firstPoint.X, y);
                    item.FirstPoint = p;
                    item.Price = lineValue;
                }
            }
        }

        private void AddLinePoint()
        {
            foreach (LinePropertyConfig item in LineConfigs)
            {
                if (item.IsChecked)
                {
                    // Copies are added so the sort below reorders only this list and not
                    // LineConfigs.
                    _percentageLinePoints.Add(new LinePropertyConfig { Index = item.Index, Brushkey = item.Brushkey, IsChecked = item.IsChecked, FirstPoint = item.FirstPoint, Opacity = item.Opacity });
                }
            }
            // When the first anchor has the larger Y, ascending order puts the base entry ahead of
            // levels with Scale between 0 and 1; otherwise descending order does the same.
            if (_firstPoint.Y > _secondPoint.Y)
            {
                _percentageLinePoints = _percentageLinePoints.OrderBy(x => x.FirstPoint.Y).ToList();
            }
            else
            {
                _percentageLinePoints = _percentageLinePoints.OrderByDescending(x => x.FirstPoint.Y).ToList();
            }
        }

        private void DrawBackground(DrawingContext drawingContext, double leftX, double rightX)
        {
            // Each band fills the gap between two neighbouring sorted entries and uses the brush
            // and opacity of the later one, so N checked levels give N bands.
            for (int i = 1; i < _percentageLinePoints.Count; i++)
            {
                Rect rect = new Rect(new Point(leftX, _percentageLinePoints[i - 1].FirstPoint.Y), new Point(rightX, _percentageLinePoints[i].FirstPoint.Y));
                Brush lineBrush = Theme.SolidColorBrushes.MakeOpacityBrush(_percentageLinePoints[i].Brushkey, _percentageLinePoints[i].Opacity);
                drawingContext.DrawRectangle(lineBrush, null, rect);
            }
        }
        public void drawLines(DrawingContext drawingContext, double leftX, double rightX)
        {
            DrawBackground(drawingContext, leftX, rightX);

            //价格从高变低，_second基础点应该是划线起点
            Point basePointLeft = new Point(leftX, _secondPoint.Y);
            Point basePointRight = new Point(rightX, _secondPoint.Y);
            DrawTwoPointLine(drawingContext, _linePen, basePointLeft, basePointRight);
            //垂直划线
            DrawTwoPointLine(drawingContext, _dottedPen, _firstPoint, _secondPoint);
            string format = ChartFunction.GetDigit();

            if (IsShowTextMark == true)
            {
                FormattedText formattedText = DrawLineChartHelpers.GetFormattedText(_basePrice.ToString(format) + ", 0.00%", _lineBrush, Theme.Fonts[FontKeys.Smallest]);
                Point _p = new Point(basePointLeft.X + 2, basePointRight.Y - 18);
                drawingContext.DrawText(formattedText, _p);
            }
            DrawLinearGradientBrush(drawingContext, _dottedPen, _lineBrush, format, leftX, rightX);
        }

        private void DrawLinearGradientBrush(DrawingContext drawingContext, Pen dotPen, Brush brush, string format, double leftX, double rightX)
        {
            foreach (LinePropertyConfig item in LineConfigs)
            {
                if (item != null && item.IsChecked)
                {
                    Point linestart = new Point(leftX, item.FirstPoint.Y);
                    Point lineend = new Point(rightX, item.FirstPoint.Y);
                    // Labels sit 4 px right of and 16 px above each level's left end.
                    Point textPoint = new Point(linestart.X + 4, lineend.Y - 16);//画虚线
                    drawingContext.DrawLine(dotPen, linestart, lineend);
                    if (IsShowTextMark == true)
                    {
                        FormattedText formattedText;
                        //设置价格下证明top价格高
                        if (_basePrice > _endPrice)
                        {
                            // Labels are negative when the level is below the base price and
                            // positive when it is above. Example: Scale 0.382 shows -38.20% or
                            // 38.20%.
                            formattedText = DrawLineChartHelpers.GetFormattedText(item.Price.ToString(format) + ", " + (item.Scale * -100).ToString("F2") + "%", brush, Theme.Fonts[FontKeys.Smallest]);//显示文字
                        }
                        else
                        {
                            formattedText = DrawLineChartHelpers.GetFormattedText(item.Price.ToString(format) + ", " + (item.Scale * 100).ToString("F2") + "%", brush, Theme.Fonts[FontKeys.Smallest]);//显示文字
                        }
                        drawingContext.DrawText(formattedText, textPoint);
                    }
                }
            }
        }
        #endregion
    }
}
