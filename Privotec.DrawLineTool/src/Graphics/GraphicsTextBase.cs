using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using Privotec.DrawLineTool.UI;

namespace Privotec.DrawLineTool.Graphics
{
    /// <summary>
    /// Base of the drawings that carry text (text box, callout, arrow marks): the text, its font,
    /// the laid-out text and the box around it.
    /// </summary>
    public abstract class GraphicsTextBase : GraphicsCommon
    {
        /// <summary>Padding between the box and the text.</summary>
        protected const double TextPaddingX = 4;
        protected const double TextPaddingY = 2;

        /// <summary>Top-left corner of the text box of the arrow marks.</summary>
        protected Point _rectangleLocation;

        /// <summary>Outline of the arrow and its text box, built when drawn, used for hit tests.</summary>
        protected PathGeometry _pathGeometry;

        private string _textFontBrushKey = BrushKeys.F1;
        private Brush _textBrush = Theme.Brushes[BrushKeys.F1];

        protected GraphicsTextBase(Point point) : base(point) { }

        protected GraphicsTextBase(Point start, Point end) : base(start, end) { }

        public string TextContent { get; set; } = string.Empty;

        public string TextFontBrushKey
        {
            get { return _textFontBrushKey; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    _textFontBrushKey = value;
                    _textBrush = Theme.SolidColorBrushes.MakeOpacityBrush(value, 1);
                }
            }
        }

        public string TextFontFamilyName { get; set; } = "Microsoft YaHei";

        public double TextFontSize { get; set; } = 12;

        public bool TextBold { get; set; }

        public bool TextUnderline { get; set; }

        /// <summary>Whether the box border is drawn.</summary>
        public bool BorderVisible { get; set; }

        /// <summary>True while the text is being typed in the editor box.</summary>
        public bool IsEdittingText { get; set; }

        /// <summary>
        /// Above 0 once the user has set the box width (TextRectPixLength); the text then wraps in
        /// it. -1 lets the box follow the text.
        /// </summary>
        public int TextMaxLength { get; set; } = -1;

        /// <summary>Box width in pixels set with the width handle.</summary>
        public double TextRectPixLength { get; set; }

        /// <summary>The box around the text, as last laid out.</summary>
        public Rect TextTargetRectangle { get; set; }

        /// <summary>Where the text is drawn, as last laid out.</summary>
        public Point TextLocation { get; set; }

        /// <summary>The text as last laid out.</summary>
        public FormattedText FormattedText { get; protected set; }

        /// <summary>
        /// Lays out the text with this drawing's font, wrapped in the set width, and puts its box
        /// with the top-left corner at location.
        /// </summary>
        public void CreateFormattedText(string text, Point location)
        {
            var typeface = new Typeface(new FontFamily(TextFontFamilyName), FontStyles.Normal,
                TextBold ? FontWeights.Bold : FontWeights.Normal, FontStretches.Normal);
            var formatted = new FormattedText(text ?? string.Empty, CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight, typeface, TextFontSize, _textBrush);
            if (TextUnderline)
            {
                formatted.SetTextDecorations(TextDecorations.Underline);
            }

            if (TextMaxLength > 0 && TextRectPixLength > 2 * TextPaddingX)
            {
                formatted.MaxTextWidth = TextRectPixLength - 2 * TextPaddingX;
            }

            FormattedText = formatted;
            var width = TextMaxLength > 0 && TextRectPixLength > 0 ? TextRectPixLength : formatted.WidthIncludingTrailingWhitespace + 2 * TextPaddingX;
            TextTargetRectangle = new Rect(location, new Size(width, formatted.Height + 2 * TextPaddingY));
            TextLocation = new Point(location.X + TextPaddingX, location.Y + TextPaddingY);
        }

        /// <summary>
        /// An arrow at the first point with its text box beyond the tail: pointing up from below
        /// for a rising mark, down from above for a falling one.
        /// </summary>
        protected void DrawingArrowMark(DrawingContext drawingContext, bool isUp)
        {
            var text = string.IsNullOrEmpty(TextContent) && IsSelected ? "双击输入文字" : TextContent;
            _pathGeometry = GetArrowGeometry(isUp);
            if (!string.IsNullOrEmpty(text))
            {
                CreateFormattedText(text, _rectangleLocation);
                var box = TextTargetRectangle;
                var tail = isUp ? new Point(_firstPoint.X, _firstPoint.Y + ArrowLength) : new Point(_firstPoint.X, _firstPoint.Y - ArrowLength);
                var location = isUp ? new Point(tail.X - box.Width / 2, tail.Y) : new Point(tail.X - box.Width / 2, tail.Y - box.Height);
                _rectangleLocation = location;
                CreateFormattedText(text, location);
                drawingContext.DrawRoundedRectangle(_backgroundBrush, null, TextTargetRectangle, 2, 2);
                drawingContext.DrawText(FormattedText, TextLocation);
            }

            drawingContext.DrawGeometry(_backgroundBrush, null, _pathGeometry);
            if (InPlotArea(_firstPoint))
            {
                Shareable = true;
            }

            if (SettingKeyPoints)
            {
                DrawKeyPointIndex(drawingContext, 1, new Point(_firstPoint.X + 8, _firstPoint.Y - 6), _lineBrush);
            }

            base.Draw(drawingContext);
        }

        /// <summary>Hit test of an arrow mark: its arrow or its text box.</summary>
        protected bool TextIsContain(Point point, bool isUp)
        {
            if (_firstPoint.X == 0 && _firstPoint.Y == 0)
            {
                return false;
            }

            var geometry = _pathGeometry ?? GetArrowGeometry(isUp);
            return geometry.FillContains(point, LineHitTestWidth, ToleranceType.Absolute)
                || (!string.IsNullOrEmpty(TextContent) && TextTargetRectangle.Contains(point));
        }

        private const double ArrowLength = 24;
        private const double ArrowHalfWidth = 8;

        private PathGeometry GetArrowGeometry(bool isUp)
        {
            // The tip is the first point; the head is 10 px long and the shaft a third of its width.
            var dir = isUp ? 1 : -1;
            var tip = _firstPoint;
            var figure = new PathFigure { StartPoint = tip, IsClosed = true, IsFilled = true };
            figure.Segments.Add(new LineSegment(new Point(tip.X + ArrowHalfWidth, tip.Y + dir * 10), true));
            figure.Segments.Add(new LineSegment(new Point(tip.X + ArrowHalfWidth / 3, tip.Y + dir * 10), true));
            figure.Segments.Add(new LineSegment(new Point(tip.X + ArrowHalfWidth / 3, tip.Y + dir * ArrowLength), true));
            figure.Segments.Add(new LineSegment(new Point(tip.X - ArrowHalfWidth / 3, tip.Y + dir * ArrowLength), true));
            figure.Segments.Add(new LineSegment(new Point(tip.X - ArrowHalfWidth / 3, tip.Y + dir * 10), true));
            figure.Segments.Add(new LineSegment(new Point(tip.X - ArrowHalfWidth, tip.Y + dir * 10), true));
            var geometry = new PathGeometry();
            geometry.Figures.Add(figure);
            return geometry;
        }
    }
}
