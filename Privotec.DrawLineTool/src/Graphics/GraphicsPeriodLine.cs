/*
 * Draws repeated vertical lines spaced by the X distance between the two anchors, starting from
 * the first anchor and stepping in the drag direction until the lines leave the plot. Each line is
 * labelled with a running bar count, which comes from the pixel gap divided by the width of one
 * bar slot. Contains checks the base shape first and then walks the same X positions to hit-test
 * each line.
 */
using Privotec.DrawLineTool.UI;
using Privotec.DrawLineTool.Util;
using System;
using System.Windows;
using System.Windows.Media;
using Privotec.DrawLineTool.Model;

namespace Privotec.DrawLineTool.Graphics
{
    /// <summary>
    /// 周期线
    /// </summary>
    public class GraphicsPeriodLine : PeriodLineBase
    {
        public override int ID { get; } = (int)ToolType.PeriodLine;
        public override string Name { get; } = "等周期线";

        public GraphicsPeriodLine() : this(new Point(), new Point())
        {

        }
        public GraphicsPeriodLine(Point start, Point end) : base(start, end)
        {
            this.LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.PeriodLine.LineBrushKey;
            this.LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.PeriodLine.LineOpacity;
            this.LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.PeriodLine.LineThickness;
            this.DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.PeriodLine.DashLineType;
            this.IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.PeriodLine.IsShowTextMark;
        }
        #region Draw+3 ++
        public override void Draw(DrawingContext drawingContext)
        {
            if (!this.PrepareDrawSuccessed(drawingContext))
            {
                return;
            }

            // stepTmp is the stick width clamped to at least 1 px; an anchor gap smaller than it
            // is treated as zero, and the loop below then draws nothing.
            double stepSize = ChartFunction.GetStickWidth();
            double stepDistance = _secondPoint.X - _firstPoint.X;
            double stepTmp = stepSize;
            if (stepTmp < 1)
            {
                stepTmp = 1;
            }
            if (Math.Abs(stepDistance) < Math.Abs(stepTmp))
            {
                stepDistance = 0;
            }

            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            double preX = _firstPoint.X;

            bool isCandle = ChartFunction.IsCandle();
            double interval = -1;
            // interval is the pixel width of one bar slot: stick interval plus stick width for
            // candles, otherwise the plot width divided by the X axis count.
            if (isCandle)
            {
                interval = ChartFunction.GetStickInterval() + ChartFunction.GetStickWidth();
            }
            else
            {
                interval = ChartFunction.PlotAreaData().PlotAreaWidth / ChartFunction.GetXAxisCount();
            }
            // step is the bar count per period, rounded up. Example: a 60 px gap with a 12 px
            // interval gives step 5, so the labels read 5, 10, 15 and so on.
            int step = (int)Math.Ceiling(Math.Abs(stepDistance) / interval);

            if (stepTmp == 0)
            {
                Point firstTmp = new Point(preX, plotArea.Top);
                Point secondTmp = new Point(preX, plotArea.Bottom);
                //线
                this.DrawTwoPointLine(drawingContext, _linePen, firstTmp, secondTmp);

                if (base.IsShowTextMark == true)
                {
                    FormattedText formattedText = DrawLineChartHelpers.GetFormattedText("0", _lineBrush, Theme.Fonts[FontKeys.Smallest]);//显示文字
                    Point p = new Point(preX + 2, plotArea.Top);
                    drawingContext.DrawText(formattedText, p);
                }
            }
            else
            {
                int rate = 0;
                // The first line lands at the second anchor's X. A nonzero stepDistance is at
                // least stepTmp, which is at least 1, so preX advances on every pass and the loop
                // ends once it crosses the far plot edge.
                while (true)
                {
                    preX = preX + stepDistance;
                    rate += step;

                    if (Math.Abs(stepDistance) < stepTmp ||
                        stepDistance > 0 && preX > plotArea.Right ||
                        stepDistance < 0 && preX < plotArea.Left)
                    {
                        break;
                    }

                    // Positions still outside the plot on the starting side are skipped but still
                    // add to rate, so the labels stay counted from the first anchor.
                    if (stepDistance > 0)
                    {
                        if (preX < plotArea.Left)
                        {
                            continue;
                        }
                    }
                    if (stepDistance < 0)
                    {
                        if (preX > plotArea.Right)
                        {
                            continue;
                        }
                    }
                    Point lineStart = new Point(preX, plotArea.Top);
                    Point lineEnd = new Point(preX, plotArea.Bottom);
                    //线
                    drawingContext.DrawLine(_linePen, lineStart, lineEnd);

                    Shareable = true;

                    if (base.IsShowTextMark == true)
                    {
                        // The label shows the running bar count from the first anchor.
                        FormattedText formattedText = DrawLineChartHelpers.GetFormattedText(Math.Abs(rate).ToString(), _lineBrush, Theme.Fonts[FontKeys.Smallest]);//显示文字
                        Point p = new Point(preX + 2, plotArea.Top);
                        drawingContext.DrawText(formattedText, p);
                    }
                }
            }

            if (SettingKeyPoints)
            {
                DrawKeyPointIndex(drawingContext, 1, new Point(_firstPoint.X - 5, _firstPoint.Y + 6), _lineBrush);
                DrawKeyPointIndex(drawingContext, 2, new Point(_secondPoint.X - 5, _secondPoint.Y + 6), _lineBrush);
            }

            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            // The base period-line test runs first, and then each repeated vertical line is
            // hit-tested.
            if (this.IsPeriodLineContainsPoint(point))
            {
                return true;
            }

            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            double stepDistance = _secondPoint.X - _firstPoint.X;
            double stepSize = ChartFunction.GetStickWidth();
            if (stepSize < 1)
            {
                stepSize = 1;
            }
            // This uses the same clamped stick-width threshold as Draw, so a gap that draws no
            // lines also hits none.
            if (Math.Abs(stepDistance) < Math.Abs(stepSize))
            {
                stepDistance = 0;
            }

            double preX = _firstPoint.X;
            if (stepSize == 0)
            {
                return this.IsContainsPoint(point, new Point(preX, plotArea.Top), new Point(preX, plotArea.Bottom));
            }
            // Walks the same X positions as Draw, testing lines that span the full plot height,
            // and returns on the first hit.
            while (true)
            {
                preX = preX + stepDistance;

                if (Math.Abs(stepDistance) < stepSize ||
                    stepDistance > 0 && preX > plotArea.Right ||
                    stepDistance < 0 && preX < plotArea.Left)
                {
                    break;
                }
                if (this.IsContainsPoint(point, new Point(preX, plotArea.Top), new Point(preX, plotArea.Bottom)))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion
    }
}
