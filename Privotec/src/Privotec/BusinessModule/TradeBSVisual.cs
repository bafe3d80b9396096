/*
 * Draws buy and sell markers on a candle chart. For each TradeBSParameter, DoPlot finds the stick
 * centre from the public stick layout fields. GetDrawInfo then lays out a dot, a dotted line, an
 * arrow, a tinted rounded rectangle and a text position from the item's direction and
 * NeedOverTurn. Up items are red and anchored at LowPrice; other items are green and anchored at
 * HighPrice. Pens, tinted brushes and the arrow shape are built once in the constructor and shared
 * by all markers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Privotec.Interface;

namespace Privotec.BusinessModule
{
    public class TradeBSVisual : DrawingVisual, ITradeBSVisual
    {
        /// <summary>
        /// StickWidth, StickInterval, LeftDefaultMargin and PlotArea must be set by the caller
        /// before DoPlot. They feed the same stick-centre formula as candle series in
        /// PolyLineVisual.
        /// </summary>
        public double StickWidth;
        public double StickInterval;
        public double LeftDefaultMargin;
        public Rect PlotArea;
        public bool NeedOverTurn { get; set; }
        public List<TradeBSParameter> TradeBSParameters { get; set; } = new List<TradeBSParameter>();
        /// <summary>
        /// Layout in pixels: the dotted line is 35 long, and the arrow sits 5 past its end and fits
        /// in 15 by 15. The text moves 30 further out only when the marker extends upward.
        /// </summary>
        private readonly double _dotLineHeight = 35;
        private readonly Size _arrowRenderSize = new Size(15, 15);
        private readonly double _arrowOffsetY = 5;
        /// <summary>
        /// Negative, so the text starts 12.5 left of the stick centre; the same value is half the
        /// width of the highlight rectangle.
        /// </summary>
        private readonly double _textOffsetX = -12.5;
        private readonly double _textOffsetY = 30;
        private readonly double _radius = 2.5;
        private readonly Geometry _arrowGeometry;
        private readonly Pen _dottedGreenPen;
        private readonly Pen _dottedRedPen;
        private readonly Brush _opacityGreenBrush;
        private readonly Brush _opacityRedBrush;
        public TradeBSVisual()
        {
            _arrowGeometry = CreateArrowGeometry();
            _dottedGreenPen = new Pen(Privotec.UI.Theme.Brushes[UI.BrushKeys.Green6], 2)
            {
                DashStyle = DashStyles.Dot,
                DashCap = PenLineCap.Round
            };
            _dottedRedPen = new Pen(Privotec.UI.Theme.Brushes[UI.BrushKeys.Red6], 2)
            {
                DashStyle = DashStyles.Dot,
                DashCap = PenLineCap.Round
            };
            _dottedGreenPen.Freeze();
            _dottedRedPen.Freeze();
            _opacityGreenBrush = Privotec.UI.Theme.SolidColorBrushes.MakeOpacityBrush(UI.BrushKeys.Green6, 0.2);
            _opacityRedBrush = Privotec.UI.Theme.SolidColorBrushes.MakeOpacityBrush(UI.BrushKeys.Red6, 0.2);
        }

        private Geometry CreateArrowGeometry()
        {
            // Arrow outline in a 10 by 10 box: a shaft from x 3 to 7 reaching down to y 5, then a
            // head whose tip is at (5, 10). The arrow points down before any flip.
            PathFigure returnFigure = new PathFigure()
            {
                StartPoint = new Point(3, 0),
                IsClosed = true,
                IsFilled = true
            };
            returnFigure.Segments.Add(new LineSegment(new Point(7, 0), true));
            returnFigure.Segments.Add(new LineSegment(new Point(7, 5), true));
            returnFigure.Segments.Add(new LineSegment(new Point(10, 5), true));
            returnFigure.Segments.Add(new LineSegment(new Point(5, 10), true));
            returnFigure.Segments.Add(new LineSegment(new Point(0, 5), true));
            returnFigure.Segments.Add(new LineSegment(new Point(3, 5), true));

            PathGeometry returnPathGeometry = new PathGeometry();
            returnPathGeometry.Figures.Add(returnFigure);
            returnPathGeometry.Freeze();

            return returnPathGeometry;
        }

        public void DoPlot()
        {
            // Opening and disposing an empty context clears markers left over from an earlier
            // plot.
            if (this.TradeBSParameters == null || this.TradeBSParameters.Count == 0)
            {
                using (RenderOpen())
                {
                    // Draw null
                    // Prevent continuous drawing issues
                }
                return;
            }

            using (DrawingContext dc = RenderOpen())
            {
                foreach (var item in TradeBSParameters)
                {
                    // Example: XIndex 3, StickWidth 5, StickInterval 2, margin 10 and plot left 50
                    // give 3*7+10+50+2 = 83.
                    var pointX = item.XIndex * (this.StickWidth + this.StickInterval)
                           + this.LeftDefaultMargin + this.PlotArea.TopLeft.X + (this.StickWidth - 1) / 2; // 計算K棒中心

                    var (firstPoint, secondPoint, arrowPoint, textPoint, brush, opacityBrush, isParameterNeedBeanConvert, rect) = GetDrawInfo(item, pointX);

                    // The dot of radius 3 is centred 3 below the first point, so its top edge
                    // touches that point.
                    dc.DrawEllipse(brush, null, new Point(firstPoint.X, (firstPoint.Y + 3)), 3, 3);
                    dc.DrawLine(isParameterNeedBeanConvert ? _dottedRedPen : _dottedGreenPen, firstPoint, secondPoint);
                    DrawRectangle(dc, rect, opacityBrush);
                    DrawArrow(dc, arrowPoint, isParameterNeedBeanConvert, brush);

                    FormattedText testMessageFormatText = Sdk.Helpers.MakeFormattedText(item.TradeText, Privotec.UI.Theme.Brushes[UI.BrushKeys.C1], Privotec.UI.Theme.Fonts[UI.FontKeys.Smaller]);
                    // 繪製叉線文字
                    dc.DrawText(testMessageFormatText, textPoint);
                }
            }
        }

        private (Point, Point, Point, Point, Brush, Brush, bool, Rect) GetDrawInfo(TradeBSParameter item, double pointX)
        {
            // 畫上下邊叉線
            bool isParameterNeedBeanConvert = item.Direction == ArrowDirection.up ? true : false;

            // The price is used directly as the Y coordinate, so LowPrice and HighPrice must
            // already be in drawing coordinates.
            var targetYValue = isParameterNeedBeanConvert ? item.LowPrice : item.HighPrice;
            // 起始點
            var firstPoint = new Point(pointX, targetYValue);
            // Example: an up item at 200 without NeedOverTurn ends its line at 235, below the
            // anchor, with the arrow at 240 and text at 240. With NeedOverTurn the line goes to
            // 165, the arrow to 160 and the text to 130.
            var directionY = isParameterNeedBeanConvert ?
                NeedOverTurn ? firstPoint.Y - _dotLineHeight
                : firstPoint.Y + _dotLineHeight
                : NeedOverTurn ? firstPoint.Y + _dotLineHeight
                : firstPoint.Y - _dotLineHeight;
            var secondPoint = new Point(pointX, directionY);

            var arrowY = isParameterNeedBeanConvert ?
                NeedOverTurn ? secondPoint.Y - _arrowOffsetY
                : secondPoint.Y + _arrowOffsetY
                : NeedOverTurn ? secondPoint.Y + _arrowOffsetY
                : secondPoint.Y - _arrowOffsetY;

            var arrowPoint = new Point(secondPoint.X, arrowY);
            var logoPointY = isParameterNeedBeanConvert
                ? NeedOverTurn ? arrowPoint.Y - _textOffsetY : arrowPoint.Y
                : NeedOverTurn ? arrowPoint.Y : arrowPoint.Y - _textOffsetY;
            var textPoint = new Point(arrowPoint.X + _textOffsetX, logoPointY);

            var brush = isParameterNeedBeanConvert ?
                Privotec.UI.Theme.Brushes[UI.BrushKeys.Red6]
                : Privotec.UI.Theme.Brushes[UI.BrushKeys.Green6];

            var opacityBrush = isParameterNeedBeanConvert ?
                _opacityRedBrush
                : _opacityGreenBrush;

            // The corners swap sides by direction, but Rect normalises two points. Both cases give
            // a 25 by 15 rectangle centred on the stick and lying just above secondPoint.
            var rectLeftBottomX = isParameterNeedBeanConvert ? secondPoint.X + _textOffsetX : secondPoint.X - _textOffsetX;
            var rectLeftBottomPoint = new Point(rectLeftBottomX, secondPoint.Y);

            var rectRightTopY = secondPoint.Y - 15;
            var rectRightTopX = isParameterNeedBeanConvert ? secondPoint.X - _textOffsetX : secondPoint.X + _textOffsetX;
            var rectRightTopPoint = new Point(rectRightTopX, rectRightTopY);

            Rect rect = new Rect(rectLeftBottomPoint, rectRightTopPoint);
            return (firstPoint, secondPoint, arrowPoint, textPoint, brush, opacityBrush, isParameterNeedBeanConvert, rect);
        }

        private void DrawArrow(DrawingContext dc, Point arrowPoint, bool isUp, Brush brush)
        {
            var arrow = _arrowGeometry;
            var arrowRect = arrow.Bounds;

            // The 10 by 10 shape is scaled by 1.5 to fill the 15 by 15 size; taking the smaller
            // factor keeps its aspect ratio.
            var scaleX = _arrowRenderSize.Width / arrowRect.Width;
            var scaleY = _arrowRenderSize.Height / arrowRect.Height;
            var scale = Math.Min(scaleX, scaleY);

            var transformGroup = new TransformGroup();
            transformGroup.Children.Add(new ScaleTransform(scale, scale));

            // A flip is added for up items without NeedOverTurn and for down items with it, so the
            // arrow points toward the stick in every case.
            if (isUp)
            {
                if (NeedOverTurn == false)
                {
                    // Mirrors around y 7.5, the middle of the scaled shape, so the flipped arrow
                    // stays in the same 15 by 15 box.
                    transformGroup.Children.Add(new ScaleTransform(1, -1, 0, arrowRect.Height * scale / 2));
                }
            }
            else
            {
                if (NeedOverTurn)
                {
                    transformGroup.Children.Add(new ScaleTransform(1, -1, 0, arrowRect.Height * scale / 2));
                }
            }

            var scaledAnchor = new Vector(-arrowRect.Width / 2, -arrowRect.Height / 2);
            // Moves the scaled shape so its centre lands on arrowPoint: with scale 1.5, that is
            // 7.5 left and 7.5 up.
            transformGroup.Children.Add(new TranslateTransform(arrowPoint.X + scaledAnchor.X * scale, arrowPoint.Y + scaledAnchor.Y * scale));

            dc.PushTransform(transformGroup);
            dc.DrawGeometry(brush, null, arrow);
            dc.Pop();
        }

        private void DrawRectangle(DrawingContext dc, Rect rect, Brush brush)
        {
            dc.DrawRoundedRectangle(brush, null, rect, _radius, _radius);
        }

        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }
    }
}
