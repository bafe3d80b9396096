/*
 * A swatch button that shows a chosen theme brush and opacity and, when clicked, opens a
 * ColorAndOpacityPopup for picking both. The popup is built on the first click and then kept in
 * _palettePop. BrushKey and BrushOpacity store their values in fields and push them into the popup
 * once it exists, and InitPalettePop copies in any values set before that. Picks made in the popup
 * come back through PalettePop_ColorBorderMouseUp and OpacitySlider_ValueChanged into the same two
 * properties. Those raise BrushKeyChangedEvent only for popup picks and OpacityChangedEvent for
 * any change. The constructor ties the five MainBorder brushes to theme resource keys.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Privotec.DrawLineTool.UI
{
    // Interaction logic for ColorAndOpacityButton.xaml

    public partial class ColorAndOpacityButton : UserControl
    {
        #region public property

        /// <summary>
        /// The default is read from Theme.Brushes once, when the property is registered. After
        /// BrushKey is set, SelectedBrush follows the resource under that key instead, so a later
        /// change to that resource reaches it.
        /// </summary>
        public static readonly DependencyProperty SelectedBrushProperty =
            DependencyProperty.Register("SelectedBrush",typeof(System.Windows.Media.Brush),typeof(ColorAndOpacityButton),new PropertyMetadata(Theme.Brushes[BrushKeys.Red6]));
        public Brush SelectedBrush
        {
            get { return (Brush)this.GetValue(SelectedBrushProperty); }
            set { this.SetValue(SelectedBrushProperty, value); }
        }

        private string _brushKey;
		public string BrushKey
		{
			get
			{
				return _brushKey;
			}
			set
			{
                // Only a new key does anything: assigning the same key again neither re-binds
                // SelectedBrush nor touches the popup. No event is raised here;
                // BrushKeyChangedEvent comes from PalettePop_ColorBorderMouseUp.
                if (_brushKey != value)
                {
                    _brushKey = value;
                    this.SetResourceReference(SelectedBrushProperty, value);

                    // Before the first click there is no popup, so the key is only stored and
                    // InitPalettePop applies it when the popup is built.
                    if (_palettePop != null)
                    {
                        SelectColorBorder(value);
                        _palettePop.BorderInBackgroud = Theme.Brushes[value];
                        
                    }
                }
			}
		}

        public static readonly DependencyProperty IsEnableHoverChangeProperty =
            DependencyProperty.Register("IsEnableHoverChange", typeof(Boolean), typeof(ColorAndOpacityButton), new FrameworkPropertyMetadata(true));

        public Boolean IsEnableHoverChange 
        { 
            get { return (Boolean)this.GetValue(IsEnableHoverChangeProperty); }
            set { this.SetValue(IsEnableHoverChangeProperty, value); }
        }

        public static readonly DependencyProperty DisabledProperty =
            DependencyProperty.Register("Disabled", typeof(Boolean), typeof(ColorAndOpacityButton),
                new PropertyMetadata(false));

        public Boolean Disabled
        {
            get { return (Boolean)this.GetValue(DisabledProperty); }
            set { this.SetValue(DisabledProperty, value); }
        }

        /// <summary>
        /// NaN marks an opacity that was never set, so InitPalettePop leaves the popup's slider and
        /// preview alone until a real value arrives.
        /// </summary>
        double _opacity = double.NaN;
        public double BrushOpacity
        {
            get
            {
                return _opacity;
            }
            set
            {
                if (_opacity != value)
                {
                    // The event fires before _opacity is stored, so a handler that reads
                    // BrushOpacity still sees the old value.
                    this.OpacityChangedEvent?.Invoke(this, value);
                    _opacity = value;
                    this.BoderOut.Opacity = _opacity;

                    if (_palettePop != null)
                    {
                        _palettePop.BoderIn.Opacity = _opacity;
                        // The slider works in whole percent, rounded up: 0.5 gives 50 and 0.333
                        // gives 34. OpacitySlider_ValueChanged listens to this slider, so a
                        // changed slider value comes back as BrushOpacity = 0.34, which raises
                        // OpacityChangedEvent a second time.
                        _palettePop.OpacitySlider.Value = (double)Math.Ceiling((decimal)_opacity * 100);
                    }
                }
            }
        }

        public static readonly DependencyProperty MainBorderThicknessProperty =
            DependencyProperty.Register("MainBorderThickness",typeof(Thickness),typeof(ColorAndOpacityButton),new PropertyMetadata(new Thickness(1)));
        public Thickness MainBorderThickness
        {
            get { return (Thickness)this.GetValue(MainBorderThicknessProperty); }
            set { this.SetValue(MainBorderThicknessProperty, value); }
        }
        
        public static readonly DependencyProperty MainBorderCornerRadiusProperty =
            DependencyProperty.Register("MainBorderCornerRadius", typeof(CornerRadius), typeof(ColorAndOpacityButton), new PropertyMetadata(new CornerRadius(2)));
        public CornerRadius MainBorderCornerRadius
        {
            get { return (CornerRadius)this.GetValue(MainBorderCornerRadiusProperty); }
            set { this.SetValue(MainBorderCornerRadiusProperty, value); }
        }

        public static readonly DependencyProperty MainBorderBrushProperty =
            DependencyProperty.Register("MainBorderBrush", typeof(Brush), typeof(ColorAndOpacityButton), new PropertyMetadata(Theme.Brushes[BrushKeys.L2]));
        public Brush MainBorderBrush
        {
            get { return (Brush)this.GetValue(MainBorderBrushProperty); }
            set { this.SetValue(MainBorderBrushProperty, value); }
        }

        public static readonly DependencyProperty MainBorderBackgroudProperty =
            DependencyProperty.Register("MainBorderBackgroud", typeof(Brush), typeof(ColorAndOpacityButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F1]));
        public Brush MainBorderBackgroud
        {
            get { return (Brush)this.GetValue(MainBorderBackgroudProperty); }
            set { this.SetValue(MainBorderBackgroudProperty, value); }
        }

        public static readonly DependencyProperty MainBorderHoverBackgroudProperty =
            DependencyProperty.Register("MainBorderHoverBackgroud", typeof(Brush), typeof(ColorAndOpacityButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F4]));
        public Brush MainBorderHoverBackgroud
        {
            get { return (Brush)this.GetValue(MainBorderHoverBackgroudProperty); }
            set { this.SetValue(MainBorderHoverBackgroudProperty, value); }
        }

        public static readonly DependencyProperty MainBorderDisabledBackgroudProperty =
           DependencyProperty.Register("MainBorderDisabledBackgroud", typeof(Brush), typeof(ColorAndOpacityButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F3]));
        public Brush MainBorderDisabledBackgroud
        {
            get { return (Brush)this.GetValue(MainBorderDisabledBackgroudProperty); }
            set { this.SetValue(MainBorderDisabledBackgroudProperty, value); }
        }

        public static readonly DependencyProperty MainBorderHoverBrushProperty =
            DependencyProperty.Register("MainBorderHoverBrush", typeof(Brush), typeof(ColorAndOpacityButton),new PropertyMetadata(Theme.Brushes[BrushKeys.F3]));
        public Brush MainBorderHoverBrush
        {
            get { return (Brush)this.GetValue(MainBorderHoverBrushProperty); }
            set { this.SetValue(MainBorderHoverBrushProperty, value); }
        }

        public static readonly DependencyProperty MainBorderWidthProperty =
            DependencyProperty.Register("MainBorderWidth",typeof(double),typeof(ColorAndOpacityButton),new PropertyMetadata(28.0));
        public double MainBorderWidth
        {
            get { return (double)this.GetValue(MainBorderWidthProperty); }
            set { this.SetValue(MainBorderWidthProperty, value); }
        }

        public static readonly DependencyProperty MainBorderHeightProperty =
            DependencyProperty.Register("MainBorderHeight",typeof(double),typeof(ColorAndOpacityButton),new PropertyMetadata(24.0));
        public double MainBorderHeight
        {
            get { return (double)this.GetValue(MainBorderHeightProperty); }
            set { this.SetValue(MainBorderHeightProperty, value); }
        }

        /// <summary>
        /// The setter keeps the field and BoderOut's size in step. The initial 20 by 16 is only
        /// what the getters report, because nothing here writes it to BoderOut until a setter runs.
        /// </summary>
        private int _borderOutWidth = 20;
        public int BorderOutWidth
        {
            get
            {              
                return _borderOutWidth;
            }
            set
            {
                _borderOutWidth = value;
                BoderOut.Width = value;
            }
        }

        private int _borderOutHeight = 16;
        public int BorderOutHeight
        {
            get
            {
                return _borderOutHeight;
            }
            set
            {
                _borderOutHeight = value;
                BoderOut.Height = value;
            }
        }

        #endregion

        #region public event
        /// <summary>
        /// Raised only when the user picks a colour in the popup, after BrushKey has been updated.
        /// Setting BrushKey from code does not raise it.
        /// </summary>
        public event Action<ColorAndOpacityButton, string> BrushKeyChangedEvent;

        /// <summary>
        /// Raised from the BrushOpacity setter for every changed value, whether it is set in code
        /// or from the slider.
        /// </summary>
        public event Action<ColorAndOpacityButton, double> OpacityChangedEvent;

        #endregion

        #region Ctor

        public ColorAndOpacityButton()
        {
            this.InitializeComponent();
            // These resource references override the static defaults registered above and follow
            // later changes to the resources under these keys.
            this.SetResourceReference(MainBorderBrushProperty, BrushKeys.L2);
            this.SetResourceReference(MainBorderBackgroudProperty, BrushKeys.F1);
            this.SetResourceReference(MainBorderHoverBackgroudProperty, BrushKeys.F4);
            this.SetResourceReference(MainBorderHoverBrushProperty, BrushKeys.F3);
            this.SetResourceReference(MainBorderDisabledBackgroudProperty, BrushKeys.F3);
        }
        #endregion

        #region private method

        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Keeps the two flags opposite each other and in line with IsEnabled, so a disabled
            // button also loses its hover change.
            IsEnableHoverChange = this.IsEnabled;
            Disabled = !this.IsEnabled;
        }

        private void MainBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Every click goes through InitPalettePop, which builds the popup only once. ShowPopup
            // then toggles it, so a second click closes it.
            InitPalettePop();
            _palettePop.ShowPopup(sender as Border);
        }

        private void OpacitySlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Both values are truncated to whole percent before comparing, so a slider move within
            // one percent, such as 42.1 to 42.9, is ignored. Otherwise the label shows "42%" and
            // the opacity becomes 0.42.
            int oldValue = (int)e.OldValue;
            int newValue = (int)e.NewValue;

            if (oldValue != newValue)
            {
                this._palettePop.TxtPercent.Text = newValue.ToString() + "%";
                this.BrushOpacity = (double)newValue / 100;
            }
        }

        private void PalettePop_ColorBorderMouseUp(string brushKey)
        {
            // The key is stored first so that BrushKeyChangedEvent handlers already see the new
            // BrushKey and the SelectedBrush reference.
            BrushKey = brushKey;
            BrushKeyChangedEvent?.Invoke(this,brushKey);
        }
        #endregion

        #region public method

        private ColorAndOpacityPopup _palettePop;

        /// <summary>
        /// Handlers are attached before the stored values are copied in. Setting the slider at the
        /// end can therefore already run OpacitySlider_ValueChanged and fill the percent label.
        /// </summary>
        private void InitPalettePop()
        {
            if (_palettePop == null)
            {
                this._palettePop = new ColorAndOpacityPopup();
                this._palettePop.PlacementTarget = MainBorder;
                this._palettePop.OpacitySlider.ValueChanged += OpacitySlider_ValueChanged;
                this._palettePop.ColorBorderMouseUp += PalettePop_ColorBorderMouseUp;

                // Either value may still be unset. An empty key or a NaN opacity leaves that part
                // of the popup at its own defaults.
                if (!String.IsNullOrEmpty(_brushKey))
                {
                    SelectColorBorder(_brushKey);
                    _palettePop.BorderInBackgroud = Theme.Brushes[_brushKey];
                }

                if (!double.IsNaN(_opacity))
                {
                    _palettePop.BoderIn.Opacity = _opacity;
                    _palettePop.OpacitySlider.Value = (double)Math.Ceiling((decimal)_opacity * 100);
                }
            }
        }

        private void SelectColorBorder(string brushKey)
        {
            _palettePop.SetSelectedColorBorder(brushKey);
        }

        /// <summary>
        /// Re-marks the stored key in the popup's colour list. Does nothing while disabled or
        /// before the popup has been opened once.
        /// </summary>
        public void RefreshUI()
        {
            if (this.IsEnabled && this._palettePop != null)
            {
                SelectColorBorder(this.BrushKey);
            }
        }

        /// <summary>
        /// Only closes the popup; the popup and its handlers are kept for the next click.
        /// </summary>
        public void HidePopup()
        {
            if (_palettePop != null)
            {
                _palettePop.IsOpen = false;
            }
        }
        #endregion
    }
}
