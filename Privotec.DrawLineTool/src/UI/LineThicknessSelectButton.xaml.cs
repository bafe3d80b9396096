/*
 * A WPF user control that shows a sample line drawn at the chosen thickness and opens a popup list
 * for picking a new one. The popup is created on the first mouse-up over the main border. Its
 * list's selection changes come back through ListBox_SelectionChanged into LineThickness, then go
 * out through LineThicknessChangedEvent. LineThickness keeps the sample line's stroke and the
 * list's selected index in step, with thickness n at index n-1. The enabled state is copied into
 * IsEnableHoverChange and Disabled, and the border brushes are tied to theme resource keys.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Privotec.DrawLineTool.UI
{
    /// <summary>
    /// LineThicknessSelectButton.xaml 的交互逻辑
    /// </summary>
    public partial class LineThicknessSelectButton : UserControl
    {
        public static readonly DependencyProperty IsEnableHoverChangeProperty = DependencyProperty.Register("IsEnableHoverChange", typeof(bool), typeof(LineThicknessSelectButton), new FrameworkPropertyMetadata(true));
        public static readonly DependencyProperty DisabledProperty = DependencyProperty.Register("Disabled", typeof(bool), typeof(LineThicknessSelectButton), new PropertyMetadata(false));
        public static readonly DependencyProperty MainBorderThicknessProperty = DependencyProperty.Register("MainBorderThickness", typeof(Thickness), typeof(LineThicknessSelectButton), new PropertyMetadata(new Thickness(1)));
        public static readonly DependencyProperty MainBorderCornerRadiusProperty = DependencyProperty.Register("MainBorderCornerRadius", typeof(CornerRadius), typeof(LineThicknessSelectButton), new PropertyMetadata(new CornerRadius(2)));
        /// <summary>
        /// The registered defaults are read once from Theme.Brushes, and the constructor replaces
        /// them with per-instance resource references under the same keys.
        /// </summary>
        public static readonly DependencyProperty MainBorderBrushProperty = DependencyProperty.Register("MainBorderBrush", typeof(Brush), typeof(LineThicknessSelectButton), new PropertyMetadata(Theme.Brushes[BrushKeys.L2]));
        public static readonly DependencyProperty MainBorderBackgroudProperty = DependencyProperty.Register("MainBorderBackgroud", typeof(Brush), typeof(LineThicknessSelectButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F1]));
        public static readonly DependencyProperty MainBorderHoverBackgroudProperty = DependencyProperty.Register("MainBorderHoverBackgroud", typeof(Brush), typeof(LineThicknessSelectButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F4]));
        public static readonly DependencyProperty MainBorderDisabledBackgroudProperty = DependencyProperty.Register("MainBorderDisabledBackgroud", typeof(Brush), typeof(LineThicknessSelectButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F3]));
        public static readonly DependencyProperty MainBorderHoverBrushProperty = DependencyProperty.Register("MainBorderHoverBrush", typeof(Brush), typeof(LineThicknessSelectButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F3]));
        public static readonly DependencyProperty MainBorderWidthProperty = DependencyProperty.Register("MainBorderWidth", typeof(double), typeof(LineThicknessSelectButton), new PropertyMetadata(28d));
        public static readonly DependencyProperty MainBorderHeightProperty = DependencyProperty.Register("MainBorderHeight", typeof(double), typeof(LineThicknessSelectButton), new PropertyMetadata(24d));

        /// <summary>
        /// Backing value for LineThickness, starting at 1. The setter never stores anything below
        /// 1.
        /// </summary>
        private int _lineThickness = 1;
        public int LineThickness
        {
            get
            {
                return _lineThickness;
            }
            set
            {
                // A positive thickness is stored, drawn, and selected at index value-1, so 3
                // selects index 2. Because changing SelectedIndex raises the list's
                // SelectionChanged, this also fires LineThicknessChangedEvent through
                // ListBox_SelectionChanged. That handler sets the same value again, which leaves
                // the index unchanged and stops the loop.
                if (value > 0)
                {
                    _lineThickness = value;
                    this.MainLine.StrokeThickness = value;
                    if (_thicknessPopup != null)
                    {
                        _thicknessPopup.ThicknessLB.SelectedIndex = value - 1;
                    }
                }
                else
                {
                    // Zero or a negative value falls back to drawing thickness 1 but clears the
                    // list selection, so no item shows as chosen.
                    _lineThickness = 1;
                    this.MainLine.StrokeThickness = 1;
                    if (_thicknessPopup != null)
                    {
                        _thicknessPopup.ThicknessLB.SelectedIndex = -1;
                    }
                }
            }
        }

        /// <summary>
        /// Raised with this control and the integer parsed from the selected item's Tag. This
        /// covers user picks and also selection changes caused by setting LineThickness once the
        /// popup exists.
        /// </summary>
        public event Action<LineThicknessSelectButton, int> LineThicknessChangedEvent;

        public bool IsEnableHoverChange
        {
            get { return (bool)this.GetValue(IsEnableHoverChangeProperty); }
            set { this.SetValue(IsEnableHoverChangeProperty, value); }
        }

        public bool Disabled
        {
            get { return (bool)this.GetValue(DisabledProperty); }
            set { this.SetValue(DisabledProperty, value); }
        }

        public Thickness MainBorderThickness
        {
            get { return (Thickness)this.GetValue(MainBorderThicknessProperty); }
            set
            {
                this.SetValue(MainBorderThicknessProperty, value);
            }
        }

        public CornerRadius MainBorderCornerRadius
        {
            get { return (CornerRadius)this.GetValue(MainBorderCornerRadiusProperty); }
            set
            {
                this.SetValue(MainBorderCornerRadiusProperty, value);
            }
        }

        public Brush MainBorderBrush
        {
            get { return (Brush)this.GetValue(MainBorderBrushProperty); }
            set
            {
                this.SetValue(MainBorderBrushProperty, value);
            }
        }

        public Brush MainBorderBackgroud
        {
            get { return (Brush)this.GetValue(MainBorderBackgroudProperty); }
            set
            {
                this.SetValue(MainBorderBackgroudProperty, value);
            }
        }

        public Brush MainBorderHoverBackgroud
        {
            get { return (Brush)this.GetValue(MainBorderHoverBackgroudProperty); }
            set
            {
                this.SetValue(MainBorderHoverBackgroudProperty, value);
            }
        }

        public Brush MainBorderDisabledBackgroud
        {
            get { return (Brush)this.GetValue(MainBorderDisabledBackgroudProperty); }
            set
            {
                this.SetValue(MainBorderDisabledBackgroudProperty, value);
            }
        }

        public Brush MainBorderHoverBrush
        {
            get { return (Brush)this.GetValue(MainBorderHoverBrushProperty); }
            set
            {
                this.SetValue(MainBorderHoverBrushProperty, value);
            }
        }

        public double MainBorderWidth
        {
            get { return (double)this.GetValue(MainBorderWidthProperty); }
            set { this.SetValue(MainBorderWidthProperty, value); }
        }

        public double MainBorderHeight
        {
            get { return (double)this.GetValue(MainBorderHeightProperty); }
            set { this.SetValue(MainBorderHeightProperty, value); }
        }

        /// <summary>
        /// Remains null until InitLineThicknessPopup runs, which is why every use of the popup
        /// checks for null first.
        /// </summary>
        private LineThicknessSelectPopup _thicknessPopup;

        public LineThicknessSelectButton()
        {
            InitializeComponent();

            // These resource references are local values, so they take precedence over the static
            // metadata defaults and follow later changes to the resources under these keys.
            this.SetResourceReference(MainBorderBrushProperty, BrushKeys.L2);
            this.SetResourceReference(MainBorderBackgroudProperty, BrushKeys.F1);
            this.SetResourceReference(MainBorderHoverBackgroudProperty, BrushKeys.F4);
            this.SetResourceReference(MainBorderHoverBrushProperty, BrushKeys.F3);
            this.SetResourceReference(MainBorderDisabledBackgroudProperty, BrushKeys.F3);
        }

        private void MainBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The popup is built on first use. Any thickness set before then is held in the field
            // and applied during initialisation.
            if (_thicknessPopup == null)
            {
                InitLineThicknessPopup();
            }
            // ShowThicknessPopup toggles IsOpen, so clicking again closes an open popup.
            _thicknessPopup.ShowThicknessPopup(this.MainBorder);
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only a ListBoxItem whose Tag parses as an int is acted on. A Tag of "4" sets
            // thickness 4 and raises the event with 4. Clearing the selection (index -1) yields a
            // null item, so nothing happens.
            var item = (sender as ListBox).SelectedItem as ListBoxItem;
            int size = 0;
            if (item != null && item.Tag != null && int.TryParse(item.Tag.ToString(), out size))
            {
                this.LineThickness = size;
                if (LineThicknessChangedEvent != null)
                {
                    this.LineThicknessChangedEvent(this, size);
                }
            }
        }

        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Hover effects are on exactly while the control is enabled, and Disabled always holds
            // the opposite.
            this.IsEnableHoverChange = this.IsEnabled;
            this.Disabled = !this.IsEnabled;
        }

        /// <summary>
        /// Each call builds a new popup, anchors it to MainBorder and subscribes to its list, then
        /// writes the stored thickness back through the setter. That last step makes the list
        /// selection match a value set before the popup existed.
        /// </summary>
        public void InitLineThicknessPopup()
        {
            _thicknessPopup = new LineThicknessSelectPopup();
            _thicknessPopup.PlacementTarget = this.MainBorder;
            _thicknessPopup.ThicknessLB.SelectionChanged += ListBox_SelectionChanged;
            // Going through the setter selects the matching item, which can raise
            // LineThicknessChangedEvent with the current value.
            LineThickness = _lineThickness;
        }

        public void HidePopup()
        {
            // Does nothing if the popup has never been created.
            if (_thicknessPopup != null)
            {
                _thicknessPopup.IsOpen = false;
            }
        }
    }
}
