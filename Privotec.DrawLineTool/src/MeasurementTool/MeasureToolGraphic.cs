/*
 * Draws a measurement overlay on a chart. It fills a translucent rectangle between two screen
 * points and draws a dashed diagonal with an arrowhead at the second point. A label gives the
 * value difference and the percentage change, plus a candle count when candle data exists.
 * ChartFunction turns screen Y into chart values and supplies the plot area, which is used for
 * clipping and for placing the label. RefreshDrawing is the entry point: whenever ChartFunction is
 * set, it reopens the visual and so replaces whatever was drawn before.
 */
using Privotec.DrawLineTool.Model;
using Privotec.DrawLineTool.UI;
using Privotec.DrawLineTool.Util;
using System;
using System.Windows;
using System.Windows.Media;
using THEME = Privotec.DrawLineTool.UI.Theme;

namespace Privotec.DrawLineTool.MeasurementTool
{
    public class MeasureToolGraphic : DrawingVisual, Drawing.Abstraction.Interface.IPaintDrawingVisual
    {
        public Point FirstPoint { get; set; }
        public Point SecondPoint { get; set; }
        /// <summary>
        /// The price/time key points let the owning chart function recompute FirstPoint and
        /// SecondPoint after the chart scrolls or rescales.
        /// </summary>
        public KeyPointData FirstKeyPoint { get; set; } = new KeyPointData();
        public KeyPointData SecondKeyPoint { get; set; } = new KeyPointData();
        public MeasurementChartFuntion ChartFunction { get; set; }
        public bool Visible { get; set; }
        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }
        public void DoPlot()
        {
            // Drawing goes through RefreshDrawing instead of this method.
            throw new NotSupportedException();
        }
        private void Draw(DrawingContext dc)
        {
            double firstV = ChartFunction.GetYValueByMouseY(FirstPoint.Y);
            double secV = ChartFunction.GetYValueByMouseY(SecondPoint.Y);
            double diffV = secV - firstV;
            // The change is relative to the magnitude of the first value: firstV 10, secV 12 gives
            // diffV 2 and 20%, and firstV -10, secV -8 also gives +20%.
            double diffPercentage = diffV / Math.Abs(firstV) * 100;
            string tempColor;
            // A rise uses the red key; a fall or zero change uses the green key.
            if (diffV > 0)
            {
                tempColor = BrushKeys.Red5;
            }
            else
            {
                tempColor = BrushKeys.Green5;
            }
            var brush = THEME.Brushes[tempColor];
            // The same color key at 15% opacity fills the rectangle spanned by the two points.
            var fillBrush = THEME.SolidColorBrushes.MakeOpacityBrush(tempColor, 0.15);
            var pen = THEME.Pens.CreateFrozenPen(brush, 2, DrawlineUtil.GetDashStyle(1));
            dc.DrawRectangle(fillBrush, null, new Rect(FirstPoint, SecondPoint));
            dc.DrawLine(pen, FirstPoint, SecondPoint);

            //箭头
            double angle = Math.Atan2(SecondPoint.Y - FirstPoint.Y, SecondPoint.X - FirstPoint.X);
            // This is the line length less 10 px, so the arrow wings start 10 px back from the
            // tip.
            double hypotenuse = Math.Sqrt((SecondPoint.X - FirstPoint.X) * (SecondPoint.X - FirstPoint.X) + (SecondPoint.Y - FirstPoint.Y) * (SecondPoint.Y - FirstPoint.Y)) - 10;
            // Rotating by ±angle1 at radius hypotenuse puts each wing about 7 px to the side of
            // the line: a 110 px line gives hypotenuse 100 and angle1 ≈ 4°, and 100·sin 4° ≈ 7.
            double angle1 = Math.Atan2(7, hypotenuse);
            Point Arrow1 = new Point(Convert.ToSingle(FirstPoint.X + hypotenuse * Math.Cos(angle - angle1)), Convert.ToSingle(FirstPoint.Y + hypotenuse * Math.Sin(angle - angle1)));
            Point Arrow2 = new Point(Convert.ToSingle(FirstPoint.X + hypotenuse * Math.Cos(angle + angle1)), Convert.ToSingle(FirstPoint.Y + hypotenuse * Math.Sin(angle + angle1)));
            var pen1 = THEME.Pens.CreateFrozenPen(brush, 2, null);
            dc.DrawLine(pen1, Arrow1, SecondPoint);
            dc.DrawLine(pen1, Arrow2, SecondPoint);

            // Only candle charts get a candle count, and GetKlineCount depends on this null check.
            string kCountStr = string.Empty;
            if (ChartFunction.DataProvider.CandleDataCollection != null)
            {
                kCountStr = "K线数量:" + this.GetKlineCount() + " ";
            }
            // GetDigit supplies a numeric format string such as "F2" for the price difference.
            var digit = ChartFunction.GetDigit();
            FormattedText text = DrawLineChartHelpers.GetFormattedText(kCountStr + "价差:" + diffV.ToString(digit) +
                " 涨跌幅:" + diffPercentage.ToString("F2") + "%",
            THEME.Brushes[BrushKeys.C1], THEME.Fonts[FontKeys.Smallest]);
            //坐标
            double y = FirstPoint.Y;
            // By default the label starts at the first point's Y. When the drag goes downward, the
            // label is lifted above the start by its height plus 7 px so it does not cover the
            // rectangle.
            if (FirstPoint.Y < SecondPoint.Y)
            {
                y = y - text.Height - 7;
            }
            double yBottom = ChartFunction.GetPlotArea().Bottom;
            double yTop = ChartFunction.GetPlotArea().Top;
            // These clamps keep the label inside the plot area vertically. The bottom check runs
            // first, so when both apply, the top clamp wins.
            if ((y + text.Height + 7) > yBottom)
            {
                y = yBottom - text.Height - 10;
            }
            if (y + 3 < yTop)
            {
                y = yTop + 3;
            }
            // The label sits to the left of the start point when dragging leftward and to the
            // right otherwise, then it is pulled back inside the plot area's right or left edge.
            double x = FirstPoint.X > SecondPoint.X ? FirstPoint.X - text.Width - 3 : FirstPoint.X + 3;
            if (x + text.Width > ChartFunction.GetPlotArea().Right)
            {
                x = ChartFunction.GetPlotArea().Right - text.Width - 3;
            }
            else if (x < ChartFunction.GetPlotArea().Left)
            {
                x = ChartFunction.GetPlotArea().Left + 3;
            }
            // The background box pads the text by 3 px on each side, 1 px above and 2 px below,
            // and uses the rise/fall brush behind the fixed text color.
            Point origin = new Point(x, y + 5);
            Rect rect = new Rect(new Point(origin.X - 3, origin.Y - 1), new Point(origin.X + text.Width + 3, origin.Y + text.Height + 2));
            dc.DrawRoundedRectangle(brush, null, rect, 2, 2);
            dc.DrawText(text, origin);
        }

        /// <summary>
        /// Divides the horizontal span by the per-candle pitch (interval plus width), rounds to the
        /// nearest whole number, and adds one because both ends sit on candles. For example, a 50
        /// px span with interval 2 and width 8 gives 5 + 1 = 6.
        /// </summary>
        private int GetKlineCount()
        {
            double range = Math.Abs(FirstPoint.X - SecondPoint.X);
            double realSpace = ChartFunction.DataProvider.CandleDataCollection.GetCandleSeriesData().stickInterval + ChartFunction.DataProvider.CandleDataCollection.GetCandleSeriesData().stickWidth;
            return (int)((range / realSpace) + 0.5) + 1;
        }

        /// <summary>
        /// RenderOpen discards earlier content, so a hidden graphic, or any zero coordinate (zero
        /// is used as "unset", e.g. SecondPoint before the first move), leaves the visual empty.
        /// The clip confines every shape to the plot area, and Pop balances the PushClip.
        /// </summary>
        public void RefreshDrawing()
        {
            if (ChartFunction != null)
            {
                using (DrawingContext dc = this.RenderOpen())
                {
                    if (Visible)
                    {
                        if (this.FirstPoint.X != 0)
                        {
                            if (this.FirstPoint.Y != 0)
                            {
                                if (this.SecondPoint.X != 0)
                                {
                                    if (SecondPoint.Y != 0)
                                    {
                                        dc.PushClip(new RectangleGeometry(ChartFunction.GetPlotArea()));
                                        Draw(dc);
                                        dc.Pop();
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
