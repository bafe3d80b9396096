/*
 * A font-size button that shows the current size in FontSizeTB and opens a FontSizeSelectPopup
 * list when clicked. The size lives in _textFontSize. The TextFontSize setter updates the text
 * and, once the popup exists, the list selection, but never raises the change event itself. The
 * popup is created on the first click, with its list preselected to the current size before the
 * selection handler is attached. A selection in the list parses the item's Tag as an integer,
 * writes the field and text directly, and raises FontSizeChangedEvent.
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
    /// FontSizeSelectButton.xaml 的交互逻辑
    /// </summary>
    public partial class FontSizeSelectButton : UserControl
    {
        /// <summary>
        /// Raised only from FontSizeLB_SelectionChanged, carrying the integer size from the item's
        /// Tag widened to double.
        /// </summary>
        public event Action<FontSizeSelectButton,double> FontSizeChangedEvent;

        #region Public Property

        /// <summary>
        /// Starts at 14 and is shown in FontSizeTB only after a setter or a list selection writes
        /// it.
        /// </summary>
        private double _textFontSize = 14;
        public double TextFontSize
        {
            get { return _textFontSize; }
            set
            {
                // The IsNaN test is needed because NaN != NaN is always true, so the equality
                // check alone would let NaN through. Assigning an equal value is ignored.
                if (_textFontSize != value && double.IsNaN(value) == false)
                {
                    _textFontSize = value;
                    // The same string form is used to select the list entry, e.g. 14.0 becomes
                    // "14".
                    FontSizeTB.Text = value.ToString();
                    if (_fontPopup != null)
                    {
                        // Once the handler from InitFontSizePopup is attached, this can raise
                        // SelectionChanged, which reaches FontSizeLB_SelectionChanged and may
                        // raise FontSizeChangedEvent, even though the size was set from code.
                        _fontPopup.FontSizeLB.SelectedValue = value.ToString();
                    }
                }
            }
        }

        public static readonly DependencyProperty IsEnableHoverChangeProperty
            = DependencyProperty.Register("IsEnableHoverChange", typeof(bool), typeof(FontSizeSelectButton), new FrameworkPropertyMetadata(true));
        public bool IsEnableHoverChange
        {
            get { return (bool)GetValue(IsEnableHoverChangeProperty); }
            set { SetValue(IsEnableHoverChangeProperty, value); }
        }

        public static readonly DependencyProperty DisabledProperty
            = DependencyProperty.Register("Disabled", typeof(bool), typeof(FontSizeSelectButton), new PropertyMetadata(false));
        public bool Disabled
        {
            get { return (bool)GetValue(DisabledProperty); }
            set { SetValue(DisabledProperty, value); }
        }

        public static readonly DependencyProperty MainBorderThicknessProperty
            = DependencyProperty.Register("MainBorderThickness", typeof(Thickness), typeof(FontSizeSelectButton), new PropertyMetadata(new Thickness(1.0)));
        public Thickness MainBorderThickness
        {
            get { return (Thickness)GetValue(MainBorderThicknessProperty); }
            set { SetValue(MainBorderThicknessProperty, value); }
        }

        public static readonly DependencyProperty MainBorderCornerRadiusProperty
            = DependencyProperty.Register("MainBorderCornerRadius", typeof(CornerRadius), typeof(FontSizeSelectButton), new PropertyMetadata(new CornerRadius(2.0)));
        public CornerRadius MainBorderCornerRadius
        {
            get { return (CornerRadius)GetValue(MainBorderCornerRadiusProperty); }
            set { SetValue(MainBorderCornerRadiusProperty, value); }
        }

        public static readonly DependencyProperty MainBorderBrushProperty
            = DependencyProperty.Register("MainBorderBrush", typeof(Brush), typeof(FontSizeSelectButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F3]));
        public Brush MainBorderBrush
        {
            get { return (Brush)GetValue(MainBorderBrushProperty); }
            set { SetValue(MainBorderBrushProperty, value); }
        }

        public static readonly DependencyProperty MainBorderBackgroudProperty
            = DependencyProperty.Register("MainBorderBackgroud", typeof(Brush), typeof(FontSizeSelectButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F1]));
        public Brush MainBorderBackgroud
        {
            get { return (Brush)GetValue(MainBorderBackgroudProperty); }
            set { SetValue(MainBorderBackgroudProperty, value); }
        }

        public static readonly DependencyProperty MainBorderHoverBackgroudProperty
            = DependencyProperty.Register("MainBorderHoverBackgroud", typeof(Brush), typeof(FontSizeSelectButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F4]));
        public Brush MainBorderHoverBackgroud
        {
            get { return (Brush)GetValue(MainBorderHoverBackgroudProperty); }
            set { SetValue(MainBorderHoverBackgroudProperty, value); }
        }

        public static readonly DependencyProperty MainBorderDisabledBackgroudProperty
            = DependencyProperty.Register("MainBorderDisabledBackgroud", typeof(Brush), typeof(FontSizeSelectButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F3]));
        public Brush MainBorderDisabledBackgroud
        {
            get { return (Brush)GetValue(MainBorderDisabledBackgroudProperty); }
            set { SetValue(MainBorderDisabledBackgroudProperty, value); }
        }

        public static readonly DependencyProperty MainBorderHoverBrushProperty
            = DependencyProperty.Register("MainBorderHoverBrush", typeof(Brush), typeof(FontSizeSelectButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F3]));
        public Brush MainBorderHoverBrush
        {
            get { return (Brush)GetValue(MainBorderHoverBrushProperty); }
            set { SetValue(MainBorderHoverBrushProperty, value); }
        }

        public static readonly DependencyProperty MainBorderWidthProperty
            = DependencyProperty.Register("MainBorderWidth", typeof(Double), typeof(FontSizeSelectButton), new PropertyMetadata(28.0));
        public double MainBorderWidth
        {
            get { return (double)GetValue(MainBorderWidthProperty); }
            set { SetValue(MainBorderWidthProperty, value); }
        }

        public static readonly DependencyProperty MainBorderHeightProperty
            = DependencyProperty.Register("MainBorderHeight", typeof(Double), typeof(FontSizeSelectButton), new PropertyMetadata(24.0));
        public double MainBorderHeight
        {
            get { return (double)GetValue(MainBorderHeightProperty); }
            set { SetValue(MainBorderHeightProperty, value); }
        }
        #endregion

        public FontSizeSelectButton()
        {
            InitializeComponent();

            this.SetResourceReference(MainBorderBrushProperty, BrushKeys.L2);
            this.SetResourceReference(MainBorderBackgroudProperty, BrushKeys.F1);
            this.SetResourceReference(MainBorderHoverBackgroudProperty, BrushKeys.F4);
            this.SetResourceReference(MainBorderHoverBrushProperty, BrushKeys.F3);
            this.SetResourceReference(MainBorderDisabledBackgroudProperty, BrushKeys.F3);
        }

        private void FontSizeLB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only ListBoxItem entries with a Tag count. Any other selection, or a cleared
            // selection, is ignored.
            ListBoxItem selectedItem = (sender as ListBox).SelectedItem as ListBoxItem;
            if (selectedItem != null && selectedItem.Tag != null)
            {
                int selectedFontSize = 12;
                // Tags must parse as Int32, so a Tag such as "10.5" is skipped without change. The
                // initial 12 is overwritten by TryParse and is never used when parsing succeeds.
                if (Int32.TryParse(selectedItem.Tag.ToString(), out selectedFontSize))
                {
                    // Writes the field rather than TextFontSize, so the setter does not set
                    // SelectedValue again while this selection change is still being handled.
                    this._textFontSize = selectedFontSize;
                    this.FontSizeTB.Text = this._textFontSize.ToString();
                    if (this.FontSizeChangedEvent != null)
                        this.FontSizeChangedEvent(this, selectedFontSize);
                }
            }
        }

        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Keeps the two flags as exact opposites after every enabled-state change.
            this.IsEnableHoverChange = this.IsEnabled;
            this.Disabled = !this.IsEnabled;
        }

        void MainBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (this._fontPopup == null)
            {
                this.InitFontSizePopup();
            }
            // ShowFontSizeSelectPopup flips IsOpen, so a second click on the border closes the
            // popup.
            this._fontPopup.ShowFontSizeSelectPopup(this.MainBorder);
        }

        #region 字体选择面板

        /// <summary>
        /// Null until the first click on the main border.
        /// </summary>
        private FontSizeSelectPopup _fontPopup;

        private void InitFontSizePopup()
        {
            this._fontPopup = new FontSizeSelectPopup();
            this._fontPopup.PlacementTarget = this.MainBorder;

            // The current size is selected before the handler is attached, so this first selection
            // does not raise FontSizeChangedEvent.
            this._fontPopup.FontSizeLB.SelectedValue = this.TextFontSize.ToString();
            this._fontPopup.FontSizeLB.SelectionChanged += FontSizeLB_SelectionChanged;
        }
        #endregion

        /// <summary>
        /// 隐藏Popup
        /// </summary>
        public void HidePopup()
        {
            // Does nothing before the first click, since no popup exists yet.
            if (this._fontPopup != null)
            {
                this._fontPopup.IsOpen = false;
            }
        }
    }
}
