/*
 * Shows a colour swatch over a checkerboard and, in a popup, a PaletteColor and a 0–100 opacity
 * slider. Refresh redraws the swatch from the current brush key and opacity whenever either of
 * them changes. Picking a colour raises BrushKeyChangedEvent. Moving the slider while the popup is
 * open raises OpacityChangedEvent with the value rounded to two decimals.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Privotec.DrawLineTool.UI
{
    /// <summary>
    /// A fill colour button: the colour at its opacity over a mosaic, so a transparent fill shows
    /// as such. A click opens the palette and an opacity slider.
    /// </summary>
    public class MosaicColorAndOpacityButton : UserControl
    {
        private readonly Border _colour = new Border { Margin = new Thickness(3) };
        private readonly Popup _popup = new Popup { StaysOpen = false, Placement = PlacementMode.Bottom, AllowsTransparency = true };
        private readonly PaletteColor _palette = new PaletteColor();
        private readonly Slider _opacitySlider = new Slider { Minimum = 0, Maximum = 100, Width = 200, Margin = new Thickness(4) };
        /// <summary>
        /// A yellow swatch at full opacity is shown until a key or opacity is set.
        /// </summary>
        private string _brushKey = BrushKeys.Yellow6;
        private double _colorOpacity = 1;

        public event Action<MosaicColorAndOpacityButton, string> BrushKeyChangedEvent;

        public event Action<MosaicColorAndOpacityButton, double> OpacityChangedEvent;

        public MosaicColorAndOpacityButton()
        {
            var mosaic = new Grid { Width = 24, Height = 24 };
            mosaic.Background = CreateMosaicBrush();
            mosaic.Children.Add(_colour);
            var border = new Border { BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(2), Child = mosaic };
            border.SetResourceReference(Border.BorderBrushProperty, BrushKeys.L2);
            border.MouseUp += (s, e) =>
            {
                // The palette and slider are synced to the current values on every click, before
                // the popup toggles.
                _palette.SetSelectedColorBorder(_brushKey);
                // This raises the slider's ValueChanged, but on an opening click the popup is
                // still closed, so nothing is reported.
                _opacitySlider.Value = _colorOpacity * 100;
                _popup.IsOpen = !_popup.IsOpen;
            };
            _palette.BorderMouseUp += key =>
            {
                // Palette picks are reported even when the same key is picked again; only slider
                // changes are compared.
                BrushKey = key;
                BrushKeyChangedEvent?.Invoke(this, key);
            };
            _opacitySlider.ValueChanged += (s, e) =>
            {
                // Example: a slider at 37.46 gives an opacity of 0.37.
                var opacity = Math.Round(e.NewValue / 100, 2);
                // The open check keeps programmatic slider updates from being reported, and an
                // unchanged value is skipped.
                if (_popup.IsOpen && opacity != _colorOpacity)
                {
                    ColorOpacity = opacity;
                    OpacityChangedEvent?.Invoke(this, opacity);
                }
            };
            var panel = new StackPanel { Background = Brushes.White };
            panel.Children.Add(_palette);
            panel.Children.Add(_opacitySlider);
            _popup.Child = panel;
            _popup.PlacementTarget = border;
            Content = border;
            Refresh();
        }

        public string BrushKey
        {
            get { return _brushKey; }
            set
            {
                // Null or empty keys are ignored, so the last colour stays.
                if (!string.IsNullOrEmpty(value))
                {
                    _brushKey = value;
                    Refresh();
                }
            }
        }

        /// <summary>Opacity of the colour, 0 to 1.</summary>
        public double ColorOpacity
        {
            get { return _colorOpacity; }
            set
            {
                // Clamped to 0 through 1: 1.5 becomes 1, and -0.2 becomes 0.
                _colorOpacity = Math.Max(0, Math.Min(1, value));
                Refresh();
            }
        }

        public void HidePopup()
        {
            _popup.IsOpen = false;
        }

        private void Refresh()
        {
            _colour.Background = Theme.SolidColorBrushes.MakeOpacityBrush(_brushKey, _colorOpacity);
        }

        /// <summary>
        /// The tile is 8×8: white with light-grey 4×4 squares at the top left and bottom right. The
        /// viewport is in absolute units, so the squares stay 4 units wide at any control size.
        /// </summary>
        private static Brush CreateMosaicBrush()
        {
            var drawing = new DrawingGroup();
            drawing.Children.Add(new GeometryDrawing(Brushes.White, null, new RectangleGeometry(new Rect(0, 0, 8, 8))));
            drawing.Children.Add(new GeometryDrawing(Brushes.LightGray, null, new GeometryGroup { Children = { new RectangleGeometry(new Rect(0, 0, 4, 4)), new RectangleGeometry(new Rect(4, 4, 4, 4)) } }));
            return new DrawingBrush(drawing) { TileMode = TileMode.Tile, Viewport = new Rect(0, 0, 8, 8), ViewportUnits = BrushMappingMode.Absolute };
        }
    }
}
