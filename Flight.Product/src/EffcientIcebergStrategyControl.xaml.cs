/*
 * Provides the settings panel for the efficient iceberg strategy, and GetConfig packs the values
 * from its bound view model into an EffcientIcebergConfig. The constructor binds the view model,
 * shows the input group for the starting transaction type, and subscribes to condition changes and
 * to resizing. Layout goes through _isVertical: SetVerticalStyle or SetHorizontalStyle must run
 * before any resize can recompute widths. SetControlStyle restyles the panel only for the
 * MouseDiyOrder source. Choosing another condition changes which inputs are visible and reports
 * the choice through CbasCenter.
 */
using System.Windows;
using System.Windows.Controls;
using Flight.BusinessModule;
using Privotec.UI;
using Privotec.UI.Controls;
using Flight.Base;
using Flight.Sdk;

namespace Flight.Product
{
    public partial class EffcientIcebergStrategyControl : UserControl, ISmartTradeControl
    {
        /// <summary>
        /// Marks this control as the EffcientIceberg strategy; the setter allows the value to be
        /// replaced after construction.
        /// </summary>
        public SmartTradeType SmartTradeType { get; set; } = SmartTradeType.EffcientIceberg;

        /// <summary>
        /// Created together with the control and used as its DataContext, so every width, value and
        /// condition in this class is read from or written to this one instance.
        /// </summary>
        public EffcientIcebergStrategyViewModel EffcientIcebergStrategyViewModel = new EffcientIcebergStrategyViewModel();
        public EffcientIcebergStrategyControl()
        {
            InitializeComponent();
            FontSize = 13;
            this.DataContext = this.EffcientIcebergStrategyViewModel;
            // Sets visibility for the view model's starting TransactionType, which is the enum's
            // default because the backing field has no initialiser; this direct call sends no
            // CbasCenter report.
            this.SetEffcientIcebergControlStatus(EffcientIcebergStrategyViewModel.TransactionType);
            // Later condition changes go through the handler, which repeats the visibility update
            // and adds a report.
            orderConditionSelectControl.TransactionTypeChanged += this.OrderConditionSelectControl_TransactionTypeChanged;
            this.SizeChanged += EffcientIcebergStrategyControl_SizeChanged;
        }

        private void EffcientIcebergStrategyControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var newWidth = e.NewSize.Width;
            // Zero or negative widths are ignored, so the previous sizes stay in place.
            if (newWidth <= 0)
                return;

            this.RefreshEffcientIcebergControl(newWidth);
        }

        private void RefreshEffcientIcebergControl(double width)
        {
            // Until a style method has chosen a layout, resizing changes nothing and the fixed
            // widths stay.
            if (_isVertical == null)
                return;

            // 22 is subtracted, the result is truncated to int and then halved with integer
            // division; a 400-wide control gives (int)378 / 2 = 189.
            var controlWidth = (int)(width - 22) / 2;
            int textBoxWidth,comboxWidth;
            // Vertical layout: 189 gives text boxes 188 and combo boxes 172, and ControlWidth
            // takes the text-box width. This branch has no lower bound.
            if(_isVertical.Value)
            {
                textBoxWidth = controlWidth - 1;
                comboxWidth = textBoxWidth - 16;
                EffcientIcebergStrategyViewModel.ControlWidth = textBoxWidth;
            }
            else
            {
                // Horizontal layout reserves 100: 189 gives 89 and 73, and ControlWidth takes the
                // combo width. Math.Max floors that width at 0, so a 200-wide control, (int)178 /
                // 2 = 89 and 89 - 100 = -11, yields 0.
                textBoxWidth = controlWidth - 100;
                comboxWidth = System.Math.Max(textBoxWidth - 16, 0);
                EffcientIcebergStrategyViewModel.ControlWidth = comboxWidth;
            }
            EffcientIcebergStrategyViewModel.WarpPanelWidth = controlWidth;
            // In both layouts the three input boxes and the instruction box share the combo width,
            // which replaces the widths set by the style methods.
            this.tbHand.Width = this.tbRatio.Width = this.tbTimeInterval.Width = comboxWidth;
            this.tradingInstructionsBox.Width = comboxWidth;
            this.wpEffcientIcebergRatio.Margin = new Thickness(0, 4, 6, 4);
        }

        private void OrderConditionSelectControl_TransactionTypeChanged(TransactionType transactionType)
        {
            this.SetEffcientIcebergControlStatus(transactionType);
            this.EffcientIcebergStrategyViewModel.TransactionType = transactionType;
            // Reports code 5137 with a label array whose last entry is the chosen type's enum
            // description.
            CbasCenter.SendCbas(5137, FKeyInput.Enter, new string[] { "算法拆单", "高效冰山", "下笔委托条件", transactionType.GetEnumDescription() });
        }

        private void SetEffcientIcebergControlStatus(TransactionType transactionType)
        {
            // Collapsing all four first leaves only the new type's inputs visible; a type that has
            // no case below keeps all four hidden.
            txtEffcientIcebergCompleteTransaction.Visibility = Visibility.Collapsed;
            txtEffcientIcebergPartialTransaction.Visibility = Visibility.Collapsed;
            wpEffcientIcebergRatio.Visibility = Visibility.Collapsed;
            wpEffcientIcebergTimeInterval.Visibility = Visibility.Collapsed;
            // PartialFailure shows the ratio panel, QueueWaitingToCancel the time-interval panel,
            // and AllSuccessOrCancel both.
            switch (transactionType)
            {
                case TransactionType.AllSuccess:
                    txtEffcientIcebergCompleteTransaction.Visibility = Visibility.Visible;
                    break;
                case TransactionType.PartialSuccess:
                    txtEffcientIcebergPartialTransaction.Visibility = Visibility.Visible;
                    break;
                case TransactionType.PartialFailure:
                    wpEffcientIcebergRatio.Visibility = Visibility.Visible;
                    break;
                case TransactionType.AllSuccessOrCancel:
                    wpEffcientIcebergRatio.Visibility = Visibility.Visible;
                    wpEffcientIcebergTimeInterval.Visibility = Visibility.Visible;
                    break;
                case TransactionType.QueueWaitingToCancel:
                    wpEffcientIcebergTimeInterval.Visibility = Visibility.Visible;
                    break;
            }
            // Stores the type so that GetConfig returns the condition currently shown.
            this.EffcientIcebergStrategyViewModel.TransactionType = transactionType;
        }

        /// <summary>
        /// Builds a new config from the current view model values on each call. Hands goes into
        /// CPTRatio, and the integer OrderCommand is converted through
        /// SmartTradeControlHelper.GetOrderCommand.
        /// </summary>
        public BaseSmartTradeConfig GetConfig()
        {
            var config = new EffcientIcebergConfig()
            {
                TimeInterval = EffcientIcebergStrategyViewModel.TimeInterval,
                CPTRatio = EffcientIcebergStrategyViewModel.Hands,
                Ratio = EffcientIcebergStrategyViewModel.Ratio,
                TransactionType = EffcientIcebergStrategyViewModel.TransactionType,
                OrderCommand = SmartTradeControlHelper.GetOrderCommand(EffcientIcebergStrategyViewModel.OrderCommand)
            };
            return config;
        }

        /// <summary>
        /// Fixed widths used by the style methods; once _isVertical is set, the next resize
        /// replaces them with computed values.
        /// </summary>
        private const int ControlWidthDiy = 108;
        private const int MouseOrderWarpPanelWidth = 180;
        private const int DiyWarpPanelWidth = 122;
        private const int DiyControlWidth = 120;
        private const int DiyOtherControlWidth = 103;
        private const int DiyWarpControlVerWidth = 185;
        private const int DiyOtherControlVerWidth = 80;

        /// <summary>
        /// Null until SetVerticalStyle or SetHorizontalStyle runs; true selects the vertical branch
        /// in RefreshEffcientIcebergControl.
        /// </summary>
        private bool? _isVertical;

        public void SetControlStyle(SmartControlOriSource oriSource)
        {
            // Any source other than MouseDiyOrder leaves the control unchanged; _isVertical is not
            // touched here.
            if (oriSource == SmartControlOriSource.MouseDiyOrder)
            {
                EffcientIcebergStrategyViewModel.ControlWidth = ControlWidthDiy;
                TextBoxExtension.SetBackgroundKey(tbTimeInterval, BrushKeys.F2);
                TextBoxExtension.SetBackgroundKey(tbRatio, BrushKeys.F2);
                TextBoxExtension.SetBackgroundKey(tbHand, BrushKeys.F2);
                TextBoxExtension.SetBackgroundKey(tbTimeInterval, BrushKeys.F2);

                EffcientIcebergStrategyViewModel.WarpPanelWidth = MouseOrderWarpPanelWidth;
                spHand.Orientation = Orientation.Horizontal;
            }
        }

        public void SetVerticalStyle()
        {
            // Setting the flag enables the resize path, and the next resize overwrites the widths
            // set below.
            _isVertical = true;
            EffcientIcebergStrategyViewModel.WarpPanelWidth = DiyWarpPanelWidth;
            EffcientIcebergStrategyViewModel.ControlWidth = DiyControlWidth;
            this.tbHand.Width = this.tbRatio.Width = this.tbTimeInterval.Width = DiyOtherControlWidth;
            // 103 equals DiyOtherControlWidth, so all four inputs start at the same width.
            this.tradingInstructionsBox.Width = 103;
            this.wpEffcientIcebergTimeInterval.Margin = new Thickness(0, 4, 0, 4);
            this.spHand.Orientation = Orientation.Horizontal;
        }

        public void SetHorizontalStyle()
        {
            _isVertical = false;
            EffcientIcebergStrategyViewModel.WarpPanelWidth = DiyWarpControlVerWidth;
            EffcientIcebergStrategyViewModel.ControlWidth = DiyOtherControlVerWidth;
            this.tbHand.Width = this.tbRatio.Width = this.tbTimeInterval.Width = DiyOtherControlVerWidth;
            // 80 equals DiyOtherControlVerWidth; spHand stacks vertically here, the reverse of
            // SetVerticalStyle.
            this.tradingInstructionsBox.Width = 80;
            this.wpEffcientIcebergTimeInterval.Margin = new Thickness(0, 4, 0, 4);
            this.spHand.Orientation = Orientation.Vertical;
        }
    }
}
