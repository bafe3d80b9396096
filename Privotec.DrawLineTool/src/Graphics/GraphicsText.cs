/*
 * Defines a text label object on the chart that is anchored at one point and shown as text inside
 * a rounded box. The constructor takes its text and anchor, and sets every style property from the
 * shared text defaults. Draw skips the label when it lies outside the plot area; otherwise it
 * draws the box and the text, then the key point label and the base drawing. Any error during
 * drawing is logged, not thrown. Handle 1 moves the anchor, and handle 2 sets the box width, which
 * has a minimum of 20 pixels.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using Privotec.DrawLineTool.Model;
using Privotec.DrawLineTool.Util;

namespace Privotec.DrawLineTool.Graphics
{
    public class GraphicsText : GraphicsTextBase
    {
        /// <summary>
        /// Handle 1 is the anchor at _firstPoint, and handle 2 sits at the middle of the box's
        /// right edge.
        /// </summary>
        public override int HandleCount { get { return 2; } }

        /// <summary>
        /// Starts with empty text at (0,0), which Contains treats as an anchor that has not been
        /// placed yet.
        /// </summary>
        public GraphicsText()
            : this(string.Empty, new Point())
        {
        }

        public override int ID { get; } = (int)ToolType.Text;

        public override string Name { get; } = "文本";

        public GraphicsText(string text, Point point)
            : base(point)
        {
            TextContent = text;

            // Seeds the font, background and border styles from the shared text defaults.
            TextFontBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.Text.TextFontBrushKey;
            TextFontFamilyName = NewLinePropertyManger.NewDrawlineDefaultProperty.Text.TextFontFamilyName;
            TextBold = NewLinePropertyManger.NewDrawlineDefaultProperty.Text.TextBold;
            TextFontSize = NewLinePropertyManger.NewDrawlineDefaultProperty.Text.TextFontSize;
            TextUnderline = NewLinePropertyManger.NewDrawlineDefaultProperty.Text.TextUnderline;

            BackgroundBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.Text.BackgroundBrushKey;
            BackgroundOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.Text.BackgroundOpacity;
            BackgroundVisible = NewLinePropertyManger.NewDrawlineDefaultProperty.Text.BackgroundVisible;

            // The border settings map onto the inherited line pen properties: LineOpacity,
            // LineThickness and DashLineType.
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.Text.BorderOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.Text.BorderThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.Text.BorderDashType;
            BorderVisible = NewLinePropertyManger.NewDrawlineDefaultProperty.Text.BorderVisible;

            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.Text.BorderBrushKey;
        }

        public override void Draw(DrawingContext drawingContext)
        {
            try
            {
                var plotRect = ChartFunction.PlotAreaData().GetPlotArea();
                // Sets Shareable when the box's horizontal span overlaps the plot area. Example:
                // Left 100, Right 500, X 80, width 50 gives 130 > 100 and 80 < 500. This method
                // only ever sets the flag, never clears it.
                if (_firstPoint.X + TextTargetRectangle.Width > plotRect.Left && _firstPoint.X < plotRect.Right)
                {
                    Shareable = true;
                }
                // Returns without drawing when the box lies entirely left of, right of, above or
                // below the plot area; the Shareable check above still runs first.
                if (_firstPoint.X > plotRect.Right || _firstPoint.X + TextTargetRectangle.Width < plotRect.Left || _firstPoint.Y > plotRect.Bottom || _firstPoint.Y + TextTargetRectangle.Height < plotRect.Top)
                {
                    return;
                }

                Brush background = null;
                if (BackgroundVisible)
                {
                    background = _backgroundBrush;
                }

                CreateFormattedText(TextContent, _firstPoint);
                // Selection forces the border pen on. Without it, the background is filled only
                // when visible, and with neither, only the text is drawn.
                if (BorderVisible || IsSelected)
                {
                    drawingContext.DrawRoundedRectangle(background, _linePen, TextTargetRectangle, 4, 4);
                }
                else if (background != null)
                {
                    drawingContext.DrawRoundedRectangle(background, null, TextTargetRectangle, 4, 4);
                }
                drawingContext.DrawText(FormattedText, TextLocation);

                if (SettingKeyPoints)
                {
                    // While key points are being set, labels the anchor with index 1, placed 6
                    // pixels left of it and 20 pixels above.
                    DrawKeyPointIndex(drawingContext, 1, new Point(_firstPoint.X - 6, _firstPoint.Y - 20), _lineBrush);
                }
                base.Draw(drawingContext);
            }
            catch (Exception ex)
            {
                // Every exception is logged and swallowed, so Draw never throws.
                LogHelper.Quote.LogError("文本画线出错：" + ex.ToString());
            }
        }

        public override bool Contains(Point point)
        {
            // (0,0) counts as an anchor that has not been placed, so such an object never reports
            // a hit.
            if (_firstPoint.X == 0 && _firstPoint.Y == 0)
            {
                return false;
            }
            return this.TextTargetRectangle.Contains(point);
        }

        public override bool ReSetKeyPoints()
        {
            // Restores the anchor from the first key point. If the list is empty, it returns false
            // and leaves the anchor unchanged.
            if (KeyPoints.Count > 0)
            {
                _firstPoint = KeyPoints[0];
                return true;
            }
            return false;
        }

        public override Cursor GetHandleCursor(int handleNumber)
        {
            switch (handleNumber)
            {
                case 1:
                    return Cursors.SizeAll;
                case 2:
                    return Cursors.SizeWE;
                default:
                    return HelperFunctions.DefaultCursor;
            }
        }

        public override Model.AnchorPointModel GetHandle(int handleNumber)
        {
            if (handleNumber == 1)
            {
                AnchorPoint.Point = _firstPoint;
                AnchorPoint.IsKeyPoint = true;
            }
            else
            {
                // Any handle other than 1 lands here. Example: box X 100, width 80, height 30 and
                // anchor Y 50 give the point (180, 65).
                AnchorPoint.Point = new Point(this.TextTargetRectangle.X + this.TextTargetRectangle.Width, _firstPoint.Y + this.TextTargetRectangle.Height / 2);
                AnchorPoint.IsKeyPoint = false;
            }
            return AnchorPoint;
        }

        public override void MoveHandleTo(Point point, int handleNumber)
        {
            if (handleNumber == 1)
            {
                // Handle 1 moves the whole object: the adjusted point becomes the anchor, and the
                // key point list is rebuilt from it.
                point = FixMousePoint(point, true);
                _firstPoint = point;
                this.ReloadKeyPointsList();
            }
            else
            {
                // The width changes only when no drawing is in progress. Example: anchor X 100 and
                // mouse X 110 give 10, which is raised to the 20-pixel minimum.
                if ((int)ChartFunction.CurrentState == (int)DrawLineState.None)
                {
                    // Don't change the rectangle to be too small.
                    TextRectPixLength = point.X - _firstPoint.X;
                    if (TextRectPixLength <= 20)
                    {
                        TextRectPixLength = 20;
                    }
                    TextMaxLength = 1;
                }
            }
        }
    }
}
