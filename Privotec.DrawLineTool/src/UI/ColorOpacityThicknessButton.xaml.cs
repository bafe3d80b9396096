/*
 * A toolbar button that shows the current color, opacity and line thickness on two preview
 * elements (boderOut, lineOut) and opens a ColorOpacityThicknessPopup for changing them. The popup
 * is created on the first click. Until then the three properties update only the button, and
 * InitPalettePop copies whatever was set earlier into the new popup. Picks made in the popup come
 * back through its events into the same property setters, so values set from code and values
 * chosen by the user take one path: raise the change event, store the value, then update the
 * button and the popup. RefreshUI re-reads the theme brushes for all of it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Privotec.DrawLineTool.UI
{
    /// <summary>
    /// ColorOpacityThicknessButton.xaml 的交互逻辑
    /// </summary>
    public partial class ColorOpacityThicknessButton : UserControl
    {
        /// <summary>
        /// Raised before _brushKey is updated, so a handler that reads BrushKey still sees the
        /// previous key.
        /// </summary>
        public event Action<ColorOpacityThicknessButton, string> BrushKeyChangedEvent;
        private ColorOpacityThicknessPopup _palettePop;
        private string _brushKey;
        private int _lineThickness;
        /// <summary>
        /// NaN marks a value that was never set: the first assignment always passes the inequality
        /// test, and InitPalettePop skips opacity while it is still NaN.
        /// </summary>
        private double _opacity = double.NaN;
        public string BrushKey
        {
            get { return _brushKey; }
            set {
                if (_brushKey != value)
                {
                    BrushKeyChangedEvent?.Invoke(this,value);
                    _brushKey = value;
                    boderOut.Background = Theme.Brushes[_brushKey];
                    lineOut.Background = Theme.Brushes[_brushKey];
                    // Before the popup exists these updates are skipped; InitPalettePop copies the
                    // stored key in later.
                    if (_palettePop != null)
                    {
                        SelectColorBorder(value);
                        _palettePop.BorderInBackgroud = Theme.Brushes[value];
                    }
                }
            }
        }

        public event Action<ColorOpacityThicknessButton,double> OpacityChangedEvent;
        public double BrushOpacity
        {
            get { return _opacity; }
            set
            {
                if (_opacity != value)
                {
                    OpacityChangedEvent?.Invoke(this, value);
                    _opacity = value;
                    if (_palettePop != null)
                    {
                        _palettePop.BoderIn.Opacity = _opacity;
                        // The slider works in whole percent rounded up through decimal: 0.555
                        // becomes 55.5, then 56. Setting the slider fires
                        // OpacitySlider_ValueChanged, which writes 0.56 back into this property as
                        // a second change; a value already on a whole percent compares equal and
                        // stops there.
                        _palettePop.OpacitySlider.Value = (double)Math.Ceiling((decimal)_opacity * 100);
                    }
                    boderOut.Opacity = _opacity;
                    lineOut.Opacity = _opacity;
                }
            }
        }

        public event Action<ColorOpacityThicknessButton, int> LineThicknessChangedEvent;
        public int LineThickness
        {
            get { return _lineThickness; }
            set
            {
                if (_lineThickness != value)
                {
                    LineThicknessChangedEvent?.Invoke(this, value);
                    _lineThickness = value;
                    if (_palettePop != null)
                    {
                        // Thickness doubles as the preview line's height, so 3 gives a 3-unit line
                        // both here and in the popup.
                        _palettePop.LineIn.Height = value;
                        SelectLineThickness(value);
                    }
                    lineOut.Height = value;
                }
            }
        }

        public ColorOpacityThicknessButton()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Creates the popup if needed, then toggles it, so a click while it is open closes it.
        /// </summary>
        private void MainBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            InitPalettePop();
            _palettePop.ShowPopup(sender as Border);
        }

        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            MainBorder.BorderBrush = Theme.Brushes[BrushKeys.L4];
            MainBorder.Background = Theme.Brushes[BrushKeys.F3];
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            // Restores the same L2/F1 pair that RefreshUI applies.
            MainBorder.BorderBrush = Theme.Brushes[BrushKeys.L2];
            MainBorder.Background = Theme.Brushes[BrushKeys.F1];
        }

        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SetEnableStyle(this.IsEnabled);
        }

        private void OpacitySlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Values are truncated to whole percent before comparing. Dragging from 73.2 to 73.9
            // changes nothing, while 73.9 to 74.1 updates the label to 74% and sets BrushOpacity
            // to 0.74.
            int oldValue = (int)e.OldValue;
            int newValue = (int)e.NewValue;
            if (oldValue != newValue)
            {
                // _palettePop is always set here, because this handler is attached only after the
                // popup is created.
                _palettePop.TxtPercent.Text = newValue + "%";
                BrushOpacity = (double)newValue / 100;
            }
        }

        private void PalettePop_ColorBorderMouseUp(string brushKey)
        {
            // Going through the setter fires BrushKeyChangedEvent and updates both the button and
            // the popup.
            BrushKey = brushKey;
        }

        private void LineBorder_MouseUp(int thickness)
        {
            LineThickness = thickness;
        }

        private void SetEnableStyle(bool isEnable)
        {
            // The background is applied through BorderExtension's key rather than a brush object:
            // F1 when enabled, F3 when disabled.
            if (isEnable == true)
            {
                BorderExtension.SetBackgroundKey(MainBorder, BrushKeys.F1);
            }
            else
            {
                BorderExtension.SetBackgroundKey(MainBorder, BrushKeys.F3);
            }
        }

        private void InitPalettePop()
        {
            // Runs once; later calls keep the existing popup and its handlers.
            if (_palettePop == null)
            {
                _palettePop = new ColorOpacityThicknessPopup();
                _palettePop.PlacementTarget = MainBorder;
                // Handlers are attached before the stored values are copied in, so setting
                // OpacitySlider.Value below can already reach OpacitySlider_ValueChanged and fill
                // TxtPercent.
                _palettePop.OpacitySlider.ValueChanged += OpacitySlider_ValueChanged;
                _palettePop.ColorBorderMouseUp += PalettePop_ColorBorderMouseUp;
                _palettePop.LineBorderMouseUp += LineBorder_MouseUp;
                //如果在弹出之前设置了BrushKey，选中初始颜色
                if (!string.IsNullOrEmpty(_brushKey))
                {
                    SelectColorBorder(_brushKey);
                    _palettePop.BorderInBackgroud = Theme.Brushes[_brushKey];
                }
                // Skipped while the opacity is still NaN, since NaN cannot be converted to
                // decimal.
                if (!double.IsNaN(_opacity))
                {
                    _palettePop.BoderIn.Opacity = _opacity;
                    _palettePop.OpacitySlider.Value = (double)Math.Ceiling((decimal)_opacity * 100);
                }
                // 0 is the unset thickness, so nothing is highlighted until a positive thickness
                // has been stored.
                if (_lineThickness > 0)
                {
                    SelectLineThickness(_lineThickness);
                    if (_palettePop != null)
                    {
                        _palettePop.LineIn.Height = _lineThickness;
                    }
                }
            }
        }

        private void SelectColorBorder(string brushKey)
        {
            _palettePop.SetSelectedColorBorder(brushKey);
        }

        private void SelectLineThickness(int thickness)
        {
            _palettePop.SelectLineThickness(thickness);
        }

        /// <summary>
        /// Re-reads every brush from Theme.Brushes, so it can be called after the theme changes. It
        /// does nothing while the control is disabled, and the popup part runs only once the popup
        /// exists.
        /// </summary>
        public void RefreshUI()
        {
            if (this.IsEnabled)
            {
                MainBorder.BorderBrush = Theme.Brushes[BrushKeys.L2];
                MainBorder.Background = Theme.Brushes[BrushKeys.F1];
                boderOut.Background = Theme.Brushes[_brushKey];
                lineOut.Background = Theme.Brushes[_brushKey];
                if (_palettePop != null)
                {
                    _palettePop.BoderIn.Background = Theme.Brushes[_brushKey];
                    _palettePop.LineIn.Background = Theme.Brushes[_brushKey];
                    _palettePop.BorderInBackgroud = Theme.Brushes[_brushKey];
                    SelectLineThickness(_lineThickness);
                    SelectColorBorder(BrushKey);
                }
            }
        }
    }
}
