/*
 * A Control that draws one theme geometry, scaled to fit and centred inside its padding. The
 * geometry and both fill brushes are bound by theme resource key, so they follow a theme change
 * without code. SizePattern sets Width and Height from the pattern table. Mouse enter and leave
 * only trigger a repaint, and OnRender picks the hover brush from IsMouseOver.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// An icon drawn from a theme geometry ("GeometryGroup.*" key), filled with a theme brush, and
    /// with another brush while the mouse is over it. Its size comes from SizePattern.
    /// </summary>
    public class PrivotecIcon : Control
    {
        public static readonly DependencyProperty IconGeometryProperty = DependencyProperty.Register(
            nameof(IconGeometry), typeof(Geometry), typeof(PrivotecIcon),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty IconFillProperty = DependencyProperty.Register(
            nameof(IconFill), typeof(Brush), typeof(PrivotecIcon),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty IconHoverFillProperty = DependencyProperty.Register(
            nameof(IconHoverFill), typeof(Brush), typeof(PrivotecIcon),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The pixel size of each pattern but Adaptive.
        /// </summary>
        public static Dictionary<IconSizePattern, double> SizePatternDictionary { get; } = new Dictionary<IconSizePattern, double>
        {
            { IconSizePattern.Tiny, 16 }, { IconSizePattern.Mini, 24 }, { IconSizePattern.Middle, 32 },
            { IconSizePattern.Control, 48 }, { IconSizePattern.DialogPrompt, 64 }, { IconSizePattern.Bigger, 96 },
            { IconSizePattern.Big, 120 }, { IconSizePattern.LargeLogo, 160 }, { IconSizePattern.Temp1, 32 },
            { IconSizePattern.Temp2, 48 }, { IconSizePattern.Temp3, 64 }, { IconSizePattern.Temp4, 120 },
            { IconSizePattern.Pattern12, 12 }, { IconSizePattern.Small, 14 }, { IconSizePattern.Medium, 20 },
        };

        private IconSizePattern sizePattern = IconSizePattern.Adaptive;
        private string fillResouceKey;
        private string hoverFillResourceKey;

        public PrivotecIcon()
        {
            // Every constructor chains here. A new icon therefore starts with the C2 fill, the C1
            // hover fill and the 16 by 16 Tiny size. The three-key constructor overwrites the
            // brushes afterwards.
            FillResouceKey = BrushKeys.C2;
            HoverFillResourceKey = BrushKeys.C1;
            SizePattern = IconSizePattern.Tiny;
        }

        public PrivotecIcon(string geometryKey) : this()
        {
            // A resource reference rather than a lookup, so a theme swap redraws the new geometry.
            // A key the theme lacks leaves IconGeometry null, and OnRender then draws nothing.
            SetResourceReference(IconGeometryProperty, geometryKey);
        }

        public PrivotecIcon(string geometryKey, string fillResouceKey, string hoverFillResourceKey) : this(geometryKey)
        {
            FillResouceKey = fillResouceKey;
            HoverFillResourceKey = hoverFillResourceKey;
        }

        public Geometry IconGeometry
        {
            get => (Geometry)GetValue(IconGeometryProperty);
            set => SetValue(IconGeometryProperty, value);
        }

        public Brush IconFill
        {
            get => (Brush)GetValue(IconFillProperty);
            set => SetValue(IconFillProperty, value);
        }

        public Brush IconHoverFill
        {
            get => (Brush)GetValue(IconHoverFillProperty);
            set => SetValue(IconHoverFillProperty, value);
        }

        /// <summary>
        /// The theme brush key of the fill.
        /// </summary>
        public string FillResouceKey
        {
            get => fillResouceKey;
            set
            {
                fillResouceKey = value;
                // Binding by key keeps the brush live across theme dictionaries instead of copying
                // today's brush.
                SetResourceReference(IconFillProperty, value);
            }
        }

        /// <summary>
        /// The theme brush key of the fill while the mouse is over the icon.
        /// </summary>
        public string HoverFillResourceKey
        {
            get => hoverFillResourceKey;
            set
            {
                hoverFillResourceKey = value;
                SetResourceReference(IconHoverFillProperty, value);
            }
        }

        /// <summary>
        /// Sets Width and Height to the pattern's size; Adaptive leaves them to layout.
        /// </summary>
        public IconSizePattern SizePattern
        {
            get => sizePattern;
            set
            {
                // NaN lets layout size an Adaptive icon. Other patterns are read from the table,
                // for example Small gives 14 by 14. Aliases are the same enum values, so they hit
                // the same entries. A number outside the table throws before the field changes.
                var size = value == IconSizePattern.Adaptive ? double.NaN : SizePatternDictionary[value];
                Width = size;
                Height = size;
                sizePattern = value;
            }
        }

        /// <summary>
        /// Shows <paramref name="toolTip"/> as soon as the mouse is over the icon.
        /// </summary>
        public void SetToolTipWithNoDelay(object toolTip)
        {
            ToolTip = toolTip;
            // Zero initial delay replaces the default hover wait before the tooltip opens.
            ToolTipService.SetInitialShowDelay(this, 0);
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            // The brush is chosen in OnRender from IsMouseOver, so without this repaint the hover
            // fill would not appear until an unrelated redraw.
            InvalidateVisual();
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            InvalidateVisual();
        }

        /// <summary>
        /// Draws the geometry scaled to fit inside the padding, keeping its proportions.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            var geometry = IconGeometry;
            if (geometry == null || geometry.Bounds.IsEmpty)
            {
                return;
            }
            var width = ActualWidth - Padding.Left - Padding.Right;
            var height = ActualHeight - Padding.Top - Padding.Bottom;
            var bounds = geometry.Bounds;
            // Max with 1 keeps a flat geometry, such as a line of zero width, from dividing by
            // zero. For example, a 16 by 16 box with no padding and bounds 32 wide and 16 high
            // gives min(0.5, 1) = 0.5.
            var scale = System.Math.Min(width / System.Math.Max(bounds.Width, 1), height / System.Math.Max(bounds.Height, 1));
            // Padding wider or taller than the box makes the room negative, so there is nothing to
            // draw.
            if (scale <= 0)
            {
                return;
            }
            var brush = IsMouseOver && IconHoverFill != null ? IconHoverFill : IconFill;
            // The offset centres the scaled bounds and cancels the geometry's own origin. With the
            // numbers above and X = 4, the horizontal offset is (16 − 16) / 2 − 4 × 0.5 = −2.
            drawingContext.PushTransform(new TranslateTransform(
                Padding.Left + (width - bounds.Width * scale) / 2 - bounds.X * scale,
                Padding.Top + (height - bounds.Height * scale) / 2 - bounds.Y * scale));
            // The translate was pushed first, so it acts on the already scaled drawing. The two
            // Pops below undo both transforms.
            drawingContext.PushTransform(new ScaleTransform(scale, scale));
            // Dividing by scale keeps the outline 1.5 units thick after scaling, whatever the icon
            // size.
            drawingContext.DrawGeometry(brush, new Pen(brush, 1.5 / scale), geometry);
            drawingContext.Pop();
            drawingContext.Pop();
        }

        /// <summary>
        /// The whole box takes the mouse, not only the drawn strokes.
        /// </summary>
        protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
        {
            // Every tested point counts as a hit. Clicks and IsMouseOver therefore work in the
            // gaps between strokes too.
            return new PointHitTestResult(this, hitTestParameters.HitPoint);
        }
    }
}
