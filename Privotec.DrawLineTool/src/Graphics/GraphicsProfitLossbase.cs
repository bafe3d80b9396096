using System;
using System.Windows;
using System.Windows.Media;
using Privotec.DrawLineTool.Model;
using Privotec.DrawLineTool.UI;
using Privotec.DrawLineTool.Util;

namespace Privotec.DrawLineTool.Graphics
{
    /// <summary>
    /// Base of the long and short profit/loss ranges. The first point is the entry at BasePrice,
    /// the second the right end. Level 1 is the target and level 2 the stop; each Scale is a
    /// number of price steps from the entry (target above the entry for a long range, below for a
    /// short one).
    /// </summary>
    public abstract class GraphicsProfitLossbase : GraphicsMultiScaleLinesBase
    {
        protected GraphicsProfitLossbase(Point start, Point end) : base(start, end) { }

        /// <summary>True for a long range, whose target lies above the entry.</summary>
        protected abstract bool IsLong { get; }

        /// <summary>Whether the property window shows the levels as percentages of the entry.</summary>
        public bool IsPercentageMode { get; set; }

        /// <summary>The entry price, read from the first point.</summary>
        public double BasePrice => ChartFunction == null ? 0 : ChartFunction.GetYValueByMouseY(_firstPoint.Y);

        private double PriceStep
        {
            get
            {
                var step = DrawlineManager.GetInstance().GetPriceStep(ChartFunction.CurrentSecurity);
                return step > 0 ? step : 1;
            }
        }

        /// <summary>
        /// Snaps the entry to the nearest price step and keeps the right end on its level.
        /// </summary>
        public void CorrectMouseY()
        {
            var step = PriceStep;
            var price = Math.Round(ChartFunction.GetYValueByMouseY(_firstPoint.Y) / step) * step;
            if (ChartFunction.GetMouseYbyYValue(price, out var y))
            {
                _firstPoint.Y = y;
                _secondPoint.Y = y;
                ReloadKeyPointsList();
            }
        }

        /// <summary>
        /// While drawing, the mouse's price sets the target: level 1 lies that many whole price
        /// steps from the entry. The range keeps the width it was created with.
        /// </summary>
        public void InitProfitLossPoint(Point point)
        {
            var target = GetLineConfig(1);
            if (target == null)
            {
                return;
            }

            var steps = Math.Round(Math.Abs(ChartFunction.GetYValueByMouseY(point.Y) - BasePrice) / PriceStep);
            if (steps > 0)
            {
                target.Scale = steps;
            }
        }

        /// <summary>The price of a level: the entry plus or minus its steps.</summary>
        public double GetLevelPrice(LinePropertyConfig config)
        {
            var up = (config.Index == 1) == IsLong;
            var offset = Math.Abs(config.Scale) * PriceStep;
            return up ? BasePrice + offset : BasePrice - offset;
        }

        public override void Draw(DrawingContext drawingContext)
        {
            if (FixedGraphicsIsOutArea(_firstPoint, _secondPoint) && LineConfigs.Count == 0)
            {
                return;
            }

            var left = Math.Min(_firstPoint.X, _secondPoint.X);
            var right = Math.Max(_firstPoint.X, _secondPoint.X);
            var digit = ChartFunction.GetDigit();
            foreach (var config in LineConfigs)
            {
                if (config == null || !config.IsChecked)
                {
                    continue;
                }

                var price = GetLevelPrice(config);
                config.Price = price;
                if (!ChartFunction.GetMouseYbyYValue(price, out var y))
                {
                    continue;
                }

                config.FirstPoint = new Point(left, y);
                config.SecondPoint = new Point(right, y);
                var band = new Rect(new Point(left, _firstPoint.Y), new Point(right, y));
                drawingContext.DrawRectangle(Theme.SolidColorBrushes.MakeOpacityBrush(config.Brushkey, config.Opacity), null, band);
                DrawTwoPointLine(drawingContext, _linePen, config.FirstPoint, config.SecondPoint);
                if (IsShowTextMark == true)
                {
                    var percent = BasePrice == 0 ? 0 : (price - BasePrice) / BasePrice * 100;
                    var text = DrawLineChartHelpers.GetFormattedText($"{config.Content} {price.ToString(digit)} ({percent:F2}%)", _lineBrush, Theme.Fonts[FontKeys.Smallest]);
                    drawingContext.DrawText(text, new Point(left + 2, y < _firstPoint.Y ? y - text.Height : y + 2));
                }
            }

            DrawTwoPointLine(drawingContext, _linePen, new Point(left, _firstPoint.Y), new Point(right, _firstPoint.Y));
            if (IsShowTextMark == true)
            {
                var text = DrawLineChartHelpers.GetFormattedText(BasePrice.ToString(digit), _lineBrush, Theme.Fonts[FontKeys.Smallest]);
                drawingContext.DrawText(text, new Point(right + 2, _firstPoint.Y - text.Height / 2));
            }

            Shareable = DrawlineUtil.IsRectCrossPlotArea(ChartFunction.PlotAreaData().GetPlotArea(), new Rect(_firstPoint, _secondPoint)) || Shareable;
            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            var left = Math.Min(_firstPoint.X, _secondPoint.X);
            var right = Math.Max(_firstPoint.X, _secondPoint.X);
            if (IsContainsPoint(point, new Point(left, _firstPoint.Y), new Point(right, _firstPoint.Y)))
            {
                return true;
            }

            foreach (var config in LineConfigs)
            {
                if (config != null && config.IsChecked && point.X >= left && point.X <= right
                    && ((point.Y >= config.FirstPoint.Y && point.Y <= _firstPoint.Y) || (point.Y <= config.FirstPoint.Y && point.Y >= _firstPoint.Y)))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
