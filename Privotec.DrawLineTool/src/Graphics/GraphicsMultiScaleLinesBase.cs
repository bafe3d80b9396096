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
    /// Base of the drawings made of several scaled levels (golden section, percentage, fans,
    /// rulers, regression): each level is a LinePropertyConfig with its scale, colour, opacity and
    /// whether it shows.
    /// </summary>
    public abstract class GraphicsMultiScaleLinesBase : GraphicsCommon
    {
        protected GraphicsMultiScaleLinesBase(Point first, Point second) : base(first, second) { }

        protected GraphicsMultiScaleLinesBase(Point first, Point second, Point third) : base(first, second, third) { }

        /// <summary>The levels of this drawing, its own copies.</summary>
        public List<LinePropertyConfig> LineConfigs { get; set; } = new List<LinePropertyConfig>();

        /// <summary>The level with the index, or null.</summary>
        public LinePropertyConfig GetLineConfig(int index)
        {
            return LineConfigs.FirstOrDefault(x => x.Index == index);
        }

        /// <summary>
        /// Takes copies of the levels; when the list is empty the model's own levels, filled from
        /// the factory defaults, are used.
        /// </summary>
        public void SetDefaultValue(List<LinePropertyConfig> configs, MultiScaleLineBase model = null)
        {
            if ((configs == null || configs.Count == 0) && model != null)
            {
                model.InitLinePropertyConfigs();
                configs = model.LinePropertyConfigs;
            }

            LineConfigs = (configs ?? new List<LinePropertyConfig>()).Select(x => new LinePropertyConfig
            {
                Index = x.Index,
                IsChecked = x.IsChecked,
                Scale = x.Scale,
                Brushkey = x.Brushkey,
                Opacity = x.Opacity,
                Content = x.Content,
            }).ToList();
        }

        /// <summary>Restores the factory levels.</summary>
        public virtual void ResetDefaultValue()
        {
        }

        /// <summary>
        /// Whether the point is on one of the shown levels: horizontal lines at each level's first
        /// point between the extended ends, or, for vertical levels, lines at its X across the plot
        /// area.
        /// </summary>
        protected bool IsMultiHorizonLineContains(Point point, bool isVertical)
        {
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            GetHorizontalExtendPoint(_firstPoint, _secondPoint, plotArea, out var leftX, out var rightX);
            foreach (var item in LineConfigs)
            {
                if (item == null || !item.IsChecked)
                {
                    continue;
                }

                var hit = isVertical
                    ? IsContainsPoint(point, new Point(item.FirstPoint.X, plotArea.Top), new Point(item.FirstPoint.X, plotArea.Bottom))
                    : IsContainsPoint(point, new Point(leftX, item.FirstPoint.Y), new Point(rightX, item.FirstPoint.Y));
                if (hit)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Fills the bands between neighbouring levels (each from its FirstPoint to its
        /// SecondPoint), in the colour of the level farther from the centre line; with
        /// hasNegative the levels below the centre take their own colour too.
        /// </summary>
        protected void DrawExtrendBackground(DrawingContext drawingContext, Point first, Point second, List<LinePropertyConfig> levels, bool hasNegative)
        {
            for (int i = 1; i < levels.Count; i++)
            {
                var upper = levels[i - 1];
                var lower = levels[i];
                var colour = hasNegative && lower.Scale < 0 ? lower : (upper.Index == 0 ? lower : upper);
                if (string.IsNullOrEmpty(colour.Brushkey) || colour.Opacity <= 0)
                {
                    continue;
                }

                var figure = new PathFigure { StartPoint = upper.FirstPoint, IsClosed = true, IsFilled = true };
                figure.Segments.Add(new LineSegment(upper.SecondPoint, false));
                figure.Segments.Add(new LineSegment(lower.SecondPoint, false));
                figure.Segments.Add(new LineSegment(lower.FirstPoint, false));
                var geometry = new PathGeometry();
                geometry.Figures.Add(figure);
                drawingContext.DrawGeometry(Theme.SolidColorBrushes.MakeOpacityBrush(colour.Brushkey, colour.Opacity), null, geometry);
            }
        }
            /// <summary>
        /// Draws each shown level as a horizontal line at price basePrice + span * scale between
        /// the extended ends, labelled with its scale and price, and keeps its position for hit
        /// tests. Returns whether any level was drawn inside the plot area.
        /// </summary>
        protected bool DrawHorizontalLevels(DrawingContext drawingContext, double basePrice, double span)
        {
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            GetHorizontalExtendPoint(_firstPoint, _secondPoint, plotArea, out var leftX, out var rightX);
            var digit = ChartFunction.GetDigit();
            var drawn = false;
            foreach (var item in LineConfigs)
            {
                if (item == null || !item.IsChecked)
                {
                    continue;
                }

                item.Price = basePrice + span * item.Scale;
                if (!ChartFunction.GetMouseYbyYValue(item.Price, out var y))
                {
                    continue;
                }

                item.FirstPoint = new Point(leftX, y);
                item.SecondPoint = new Point(rightX, y);
                var brush = string.IsNullOrEmpty(item.Brushkey) ? _lineBrush : Theme.Brushes[item.Brushkey];
                drawingContext.DrawLine(Theme.Pens.CreateFrozenPen(brush, LineThickness, Util.DrawlineUtil.GetDashStyle(DashLineType)), item.FirstPoint, item.SecondPoint);
                if (IsShowTextMark == true)
                {
                    var text = DrawLineChartHelpers.GetFormattedText(item.Scale.ToString("0.###") + " (" + item.Price.ToString(digit) + ")", brush, Theme.Fonts[FontKeys.Smallest]);
                    drawingContext.DrawText(text, new Point(leftX + 2, y - text.Height));
                }

                drawn |= y >= plotArea.Top && y <= plotArea.Bottom;
            }

            return drawn;
        }
            /// <summary>
        /// The fan of rays from the first point: each shown level's ray passes through the second
        /// point's X at first.Y + scale * (second.Y - first.Y) and runs on to the plot area's edge.
        /// </summary>
        protected void DrawFanLines(DrawingContext drawingContext)
        {
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            foreach (var item in LineConfigs)
            {
                if (item == null || !item.IsChecked)
                {
                    continue;
                }

                GetFanRay(plotArea, item);
                if (DrawlineUtil.IsLineCrossPlotArea(plotArea, item.FirstPoint, item.SecondPoint))
                {
                    Shareable = true;
                }

                var brush = string.IsNullOrEmpty(item.Brushkey) ? _lineBrush : Theme.Brushes[item.Brushkey];
                drawingContext.DrawLine(Theme.Pens.CreateFrozenPen(brush, LineThickness, DrawlineUtil.GetDashStyle(DashLineType)), item.FirstPoint, item.SecondPoint);
                if (IsShowTextMark == true)
                {
                    var text = DrawLineChartHelpers.GetFormattedText(item.Scale.ToString("0.###"), brush, Theme.Fonts[FontKeys.Smallest]);
                    var through = new Point(_secondPoint.X, _firstPoint.Y + item.Scale * (_secondPoint.Y - _firstPoint.Y));
                    drawingContext.DrawText(text, new Point(through.X + 2, through.Y - text.Height));
                }
            }
        }

        /// <summary>Whether the point is on one of the fan's rays.</summary>
        protected bool IsFanContains(Point point)
        {
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            foreach (var item in LineConfigs)
            {
                if (item != null && item.IsChecked)
                {
                    GetFanRay(plotArea, item);
                    if (IsContainsPoint(point, item.FirstPoint, item.SecondPoint))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private void GetFanRay(Rect plotArea, LinePropertyConfig item)
        {
            var through = new Point(_secondPoint.X, _firstPoint.Y + item.Scale * (_secondPoint.Y - _firstPoint.Y));
            var left = _firstPoint;
            var right = through;
            if (through != _firstPoint)
            {
                DrawlineUtil.GetSeglineByTwoPoints(plotArea, _firstPoint, through, ref left, ref right);
            }

            item.FirstPoint = _firstPoint;
            item.SecondPoint = through.X >= _firstPoint.X ? right : left;
        }
    }
}
