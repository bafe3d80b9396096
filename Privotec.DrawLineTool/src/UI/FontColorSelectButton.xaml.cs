/*
 * A font-color button whose chosen color is held as a brush key and picked from a color popup that
 * is created on the first click. Setting BrushKey looks the key up in Theme.Brushes and updates
 * SelectedBrush. Once the popup exists, it also marks the matching swatch and the popup's inner
 * background. A click on the main border creates the popup if needed and shows it. A swatch pick
 * flows back through PalettePop_ColorBorderMouseUp, which sets BrushKey and then raises
 * FontBrushKeyChangedEvent. Most look-related brushes are dependency properties whose static
 * defaults come from Theme.Brushes. The constructor then ties them to dynamic resource references
 * under the same keys.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Controls;
using Privotec.DrawLineTool.UI;

namespace Privotec.DrawLineTool.UI
{
    /// <summary>
    /// FontColorSelectButton.xaml 的交互逻辑
    /// </summary>
    public partial class FontColorSelectButton : UserControl
    {
        /// <summary>
        /// Raised only from a swatch pick in the popup, with this control and the picked key;
        /// assigning BrushKey from code does not raise it.
        /// </summary>
        public event Action<FontColorSelectButton, string> FontBrushKeyChangedEvent;

        #region 属性

        /// <summary>
        /// The default brush is read from Theme.Brushes once, when the property is registered. The
        /// constructor does not bind this property to a resource, so it changes only when BrushKey
        /// is set or a value is assigned directly.
        /// </summary>
        public static readonly DependencyProperty SelectedBrushProperty
            = DependencyProperty.Register("SelectedBrush", typeof(Brush), typeof(FontColorSelectButton), new PropertyMetadata(Theme.Brushes[BrushKeys.Red6]));
        public Brush SelectedBrush
        {
            get { return (Brush)GetValue(SelectedBrushProperty); }
            set { SetValue(SelectedBrushProperty, value); }
        }

        public static readonly DependencyProperty IsEnableHoverChangeProperty
           = DependencyProperty.Register("IsEnableHoverChange", typeof(bool), typeof(FontColorSelectButton), new FrameworkPropertyMetadata(true));
        public bool IsEnableHoverChange
        {
            get { return (bool)GetValue(IsEnableHoverChangeProperty); }
            set { SetValue(IsEnableHoverChangeProperty, value); }
        }

        public static readonly DependencyProperty DisabledProperty
        = DependencyProperty.Register("Disabled", typeof(bool), typeof(FontColorSelectButton), new PropertyMetadata(false));
        public bool Disabled
        {
            get { return (bool)GetValue(DisabledProperty); }
            set { SetValue(DisabledProperty, value); }
        }

        /// <summary>
        /// Null until BrushKey is first set; InitPalettePop skips syncing the palette while it is
        /// null or empty.
        /// </summary>
        private string _brushKey;
        public string BrushKey
        {
            get { return _brushKey; }
            set
            {
                // Assigning the key that is already stored does nothing. So if SelectedBrush was
                // overwritten directly, re-assigning the same key will not restore it.
                if (_brushKey != value)
                {
                    _brushKey = value;
                    this.SelectedBrush = Theme.Brushes[value];
                    // Before the first click there is no popup, so only SelectedBrush changes
                    // here; InitPalettePop applies the stored key to the popup when it creates it.
                    if (_palettePop != null)
                    {
                        this.SelectColorBorder(value);
                        _palettePop.BorderInBackgroud = Theme.Brushes[value];
                    }
                }
            }
        }

        public static readonly DependencyProperty MainBorderThicknessProperty
            = DependencyProperty.Register("MainBorderThickness", typeof(Thickness), typeof(FontColorSelectButton), new PropertyMetadata(new Thickness(1.0)));
        public Thickness MainBorderThickness
        {
            get { return (Thickness)GetValue(MainBorderThicknessProperty); }
            set { SetValue(MainBorderThicknessProperty, value); }
        }

        public static readonly DependencyProperty MainBorderCornerRadiusProperty
            = DependencyProperty.Register("MainBorderCornerRadius", typeof(CornerRadius), typeof(FontColorSelectButton), new PropertyMetadata(new CornerRadius(2.0)));
        public CornerRadius MainBorderCornerRadius
        {
            get { return (CornerRadius)GetValue(MainBorderCornerRadiusProperty); }
            set { SetValue(MainBorderCornerRadiusProperty, value); }
        }

        public static readonly DependencyProperty MainBorderBrushProperty
            = DependencyProperty.Register("MainBorderBrush", typeof(Brush), typeof(FontColorSelectButton), new PropertyMetadata(Theme.Brushes[BrushKeys.L2]));
        public Brush MainBorderBrush
        {
            get { return (Brush)GetValue(MainBorderBrushProperty); }
            set { SetValue(MainBorderBrushProperty, value); }
        }

        public static readonly DependencyProperty MainBorderBackgroudProperty
           = DependencyProperty.Register("MainBorderBackgroud", typeof(Brush), typeof(FontColorSelectButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F1]));
        public Brush MainBorderBackgroud
        {
            get { return (Brush)GetValue(MainBorderBackgroudProperty); }
            set { SetValue(MainBorderBackgroudProperty, value); }
        }

        public static readonly DependencyProperty MainBorderHoverBackgroudProperty
            = DependencyProperty.Register("MainBorderHoverBackgroud", typeof(Brush), typeof(FontColorSelectButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F4]));
        public Brush MainBorderHoverBackgroud
        {
            get { return (Brush)GetValue(MainBorderHoverBackgroudProperty); }
            set { SetValue(MainBorderHoverBackgroudProperty, value); }
        }

        public static readonly DependencyProperty MainBorderDisabledBackgroudProperty
            = DependencyProperty.Register("MainBorderDisabledBackgroud", typeof(Brush), typeof(FontColorSelectButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F3]));
        public Brush MainBorderDisabledBackgroud
        {
            get { return (Brush)GetValue(MainBorderDisabledBackgroudProperty); }
            set { SetValue(MainBorderDisabledBackgroudProperty, value); }
        }

        public static readonly DependencyProperty MainBorderHoverBrushProperty
            = DependencyProperty.Register("MainBorderHoverBrush", typeof(Brush), typeof(FontColorSelectButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F3]));
        public Brush MainBorderHoverBrush
        {
            get { return (Brush)GetValue(MainBorderHoverBrushProperty); }
            set { SetValue(MainBorderHoverBrushProperty, value); }
        }

        public static readonly DependencyProperty MainBorderWidthProperty
            = DependencyProperty.Register("MainBorderWidth", typeof(Double), typeof(FontColorSelectButton), new PropertyMetadata(28.0));
        public double MainBorderWidth
        {
            get { return (double)GetValue(MainBorderWidthProperty); }
            set { SetValue(MainBorderWidthProperty, value); }
        }

        public static readonly DependencyProperty MainBorderHeightProperty
            = DependencyProperty.Register("MainBorderHeight", typeof(Double), typeof(FontColorSelectButton), new PropertyMetadata(24.0));
        public double MainBorderHeight
        {
            get { return (double)GetValue(MainBorderHeightProperty); }
            set { SetValue(MainBorderHeightProperty, value); }
        }

        /// <summary>
        /// Plain field, not a dependency property: 14 is only the reported value and sizes nothing
        /// until the setter runs.
        /// </summary>
        int _borderOutWidth = 14;
        public int BorderOutWidth
        {
            get { return _borderOutWidth; }
            // Resizes named XAML elements directly, so this needs InitializeComponent to have run.
            // Example: 14 gives an icon width of 14, a color bar width of 13, and a bar height of
            // 13 / 6.0 ≈ 2.17.
            set
            {
                _borderOutWidth = value;
                this.FontAIcon.Width = value;
                this.ColorRectBorder.Width = value - 1;
                this.ColorRectBorder.Height = (value - 1) / 6.0;
            }
        }

        int _borderOutHeight = 14;
        public int BorderOutHeight
        {
            get { return _borderOutHeight; }
            // Unlike BorderOutWidth, this changes only the icon's height; the color bar is left as
            // it is.
            set
            {
                _borderOutHeight = value;
                this.FontAIcon.Height = value;
            }
        }

        public static readonly DependencyProperty IconFillProperty
            = DependencyProperty.Register("IconFill", typeof(Brush), typeof(FontColorSelectButton), new PropertyMetadata(Theme.Brushes[BrushKeys.Gray8]));
        public Brush IconFill
        {
            get { return (Brush)GetValue(IconFillProperty); }
            set { SetValue(IconFillProperty, value); }
        }

        public static readonly DependencyProperty IconHoverFillProperty
           = DependencyProperty.Register("IconHoverFill", typeof(Brush), typeof(FontColorSelectButton), new PropertyMetadata(Theme.Brushes[BrushKeys.Gray9]));
        public Brush IconHoverFill
        {
            get { return (Brush)GetValue(IconHoverFillProperty); }
            set { SetValue(IconHoverFillProperty, value); }
        }

        #endregion

        public FontColorSelectButton()
        {
            // Must run before the resource references below and before either BorderOut setter,
            // because those touch elements created here.
            InitializeComponent();

            // Dynamic resource references replace the static defaults from registration, so these
            // brushes follow later changes to the resources under the same keys. SelectedBrush and
            // the size and shape properties are not bound this way.
            this.SetResourceReference(MainBorderBrushProperty, BrushKeys.L2);
            this.SetResourceReference(MainBorderBackgroudProperty, BrushKeys.F1);
            this.SetResourceReference(MainBorderHoverBackgroudProperty, BrushKeys.F4);
            this.SetResourceReference(MainBorderHoverBrushProperty, BrushKeys.F3);
            this.SetResourceReference(IconFillProperty, BrushKeys.Gray8);
            this.SetResourceReference(IconHoverFillProperty, BrushKeys.Gray9);
            this.SetResourceReference(MainBorderDisabledBackgroudProperty, BrushKeys.F3);
        }

        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Keeps the two flags as exact opposites after every enabled-state change.
            this.IsEnableHoverChange = this.IsEnabled;
            this.Disabled = !this.IsEnabled;
        }

        void MainBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Creates the popup on first use; later clicks reuse the same instance.
            this.InitPalettePop();

            // Anchors the popup to the border that received the click.
            _palettePop.ShowPopup(sender as Border);
        }

        #region 颜色选择面板

        /// <summary>
        /// Null until the first click; every member that uses it checks for null or calls
        /// InitPalettePop first.
        /// </summary>
        private ColorOnlyPopup _palettePop;

        void PalettePop_ColorBorderMouseUp(string brushKey)
        {
            // Setting BrushKey first means SelectedBrush and the swatch are already updated when
            // listeners run. If the same key is picked again, the setter does nothing, but the
            // event below still fires.
            this.BrushKey = brushKey;

            if (this.FontBrushKeyChangedEvent != null)
                this.FontBrushKeyChangedEvent(this, brushKey);
        }

        private void InitPalettePop()
        {
            // Guarded so the popup is built and its handler is subscribed only once; a second
            // subscription would raise FontBrushKeyChangedEvent twice per pick.
            if (_palettePop == null)
            {
                _palettePop = new ColorOnlyPopup();

                _palettePop.PlacementTarget = this.MainBorder;

                _palettePop.ColorBorderMouseUp += PalettePop_ColorBorderMouseUp;
                // Applies a key that was set before the popup existed, so the palette opens with
                // the current color already marked.
                if (!string.IsNullOrEmpty(_brushKey))
                {
                    this.SelectColorBorder(_brushKey);
                    _palettePop.BorderInBackgroud = Theme.Brushes[_brushKey];
                }
            }
        }

        /// <summary>
        /// Assumes _palettePop is not null; both callers check it or create it first.
        /// </summary>
        private void SelectColorBorder(string brushKey)
        {
            _palettePop.SetSelectedColorBorder(brushKey);
        }
        #endregion

        public void RefreshUI()
        {
            // Re-marks the stored key's swatch only while enabled and after the popup exists; it
            // does not touch the popup's BorderInBackgroud.
            if (this.IsEnabled && _palettePop != null)
            {
                this.SelectColorBorder(this._brushKey);
            }
        }

        /// <summary>
        /// 隐藏Popup
        /// </summary>
        public void HidePopup()
        {
            // Does nothing before the first click, since no popup exists yet.
            if (this._palettePop != null)
            {
                this._palettePop.IsOpen = false;
            }
        }
    }
}
