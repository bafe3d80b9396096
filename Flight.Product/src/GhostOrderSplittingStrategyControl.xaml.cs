/*
 * Provides the settings panel for the ghost order-splitting strategy, and GetConfig packs the
 * bound view model's values into a GhostOrderSplittingConfig. The constructor binds the view
 * model, shows the input group for the starting transaction type, and subscribes to condition
 * changes and to resizing. Widths are recomputed on resize only after SetVerticalStyle or
 * SetHorizontalStyle has set _isVertical. Changing the condition toggles which inputs are visible
 * and reports the choice through CbasCenter. The hand upper-limit box gets its background in
 * SetControlStyle but is never resized.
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
    public partial class GhostOrderSplittingStrategyControl : UserControl, ISmartTradeControl
    {
        public SmartTradeType SmartTradeType { get; set; } = SmartTradeType.GhostOrderSplitting;

        /// <summary>
        /// Used as the DataContext; all sizing, condition and config code in this class shares this
        /// one instance.
        /// </summary>
        public GhostOrderSplittingStrategyViewModel GhostOrderSplittingStrategyViewModel = new GhostOrderSplittingStrategyViewModel();
        public GhostOrderSplittingStrategyControl()
        {
            InitializeComponent();
            FontSize = 13;
            this.DataContext = this.GhostOrderSplittingStrategyViewModel;
            // Applies visibility for the view model's default TransactionType; this direct call
            // sends no CbasCenter report.
            this.SetGhostOrderSplittingControlStatus(GhostOrderSplittingStrategyViewModel.TransactionType);
            orderConditionSelectControl.TransactionTypeChanged += this.OrderConditionSelectControl_TransactionTypeChanged;
            this.SizeChanged += GhostOrderStrategyControl_SizeChanged;
        }

        private void GhostOrderStrategyControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var newWidth = e.NewSize.Width;
            // Zero or negative widths are ignored, so the previous sizes stay in place.
            if (newWidth <= 0)
                return;

            this.RefreshGhostOrderControl(newWidth);
        }

        private void RefreshGhostOrderControl(double width)
        {
            // Resizing does nothing until a style method has chosen a layout.
            if (_isVertical == null)
                return;

            // Truncation comes before the integer halving: a 400-wide control gives (int)378 / 2 =
            // 189.
            var controlWidth = (int)(width - 22) / 2;
            int textBoxWidth, comboxWidth;
            // Vertical: 189 gives 188 for text boxes and 172 for combo boxes, with ControlWidth
            // taking 188. No lower bound applies here.
            if (_isVertical.Value)
            {
                textBoxWidth = controlWidth - 1;
                comboxWidth = textBoxWidth - 16;
                GhostOrderSplittingStrategyViewModel.ControlWidth = textBoxWidth;
            }
            else
            {
                // Horizontal reserves 100: 189 gives 89 and 73, and ControlWidth takes 73. A
                // 200-wide control gives 89 - 100 = -11, which Math.Max raises to 0.
                textBoxWidth = controlWidth - 100;
                comboxWidth = System.Math.Max(textBoxWidth - 16, 0);
                GhostOrderSplittingStrategyViewModel.ControlWidth = comboxWidth;
            }
            GhostOrderSplittingStrategyViewModel.WarpPanelWidth = controlWidth;
            // Only the ratio, time-interval and instruction boxes follow the computed width;
            // tbHandUp keeps its own.
            this.tbRatio.Width = this.tbTimeInterval.Width = comboxWidth;
            this.tradingInstructionsBox.Width = comboxWidth;
            this.wpGhostOrderSplittingRatio.Margin = new Thickness(0, 4, 6, 4);
        }

        private void OrderConditionSelectControl_TransactionTypeChanged(TransactionType transactionType)
        {
            this.SetGhostOrderSplittingControlStatus(transactionType);
            this.GhostOrderSplittingStrategyViewModel.TransactionType = transactionType;
            // Reports code 5393 with a label array ending in the chosen type's enum description.
            CbasCenter.SendCbas(5393, FKeyInput.Enter, new string[] { "算法拆单", "幽灵", "下笔委托条件", transactionType.GetEnumDescription() });
        }

        private void SetGhostOrderSplittingControlStatus(TransactionType transactionType)
        {
            // Collapsing all four first means only the new type's inputs end up visible; a type
            // without a case keeps all four hidden.
            txtGhostOrderSplittingCompleteTransaction.Visibility = Visibility.Collapsed;
            txtGhostOrderSplittingPartialTransaction.Visibility = Visibility.Collapsed;
            wpGhostOrderSplittingRatio.Visibility = Visibility.Collapsed;
            wpGhostOrderSplittingTimeInterval.Visibility = Visibility.Collapsed;
            // PartialFailure shows the ratio panel, QueueWaitingToCancel the time-interval panel,
            // and AllSuccessOrCancel both.
            switch (transactionType)
            {
                case TransactionType.AllSuccess:
                    txtGhostOrderSplittingCompleteTransaction.Visibility = Visibility.Visible;
                    break;
                case TransactionType.PartialSuccess:
                    txtGhostOrderSplittingPartialTransaction.Visibility = Visibility.Visible;
                    break;
                case TransactionType.PartialFailure:
                    wpGhostOrderSplittingRatio.Visibility = Visibility.Visible;
                    break;
                case TransactionType.AllSuccessOrCancel:
                    wpGhostOrderSplittingRatio.Visibility = Visibility.Visible;
                    wpGhostOrderSplittingTimeInterval.Visibility = Visibility.Visible;
                    break;
                case TransactionType.QueueWaitingToCancel:
                    wpGhostOrderSplittingTimeInterval.Visibility = Visibility.Visible;
                    break;
            }
            // Keeps the view model's condition equal to the one displayed, which GetConfig reads.
            this.GhostOrderSplittingStrategyViewModel.TransactionType = transactionType;
        }

        /// <summary>
        /// Creates a fresh config from the view model on each call, converting the integer
        /// OrderCommand through SmartTradeControlHelper.GetOrderCommand.
        /// </summary>
        public BaseSmartTradeConfig GetConfig()
        {
            var config = new GhostOrderSplittingConfig()
            {
                TimeInterval = GhostOrderSplittingStrategyViewModel.TimeInterval,
                HandsUpLimit = GhostOrderSplittingStrategyViewModel.HandsUpLimit,
                Ratio = GhostOrderSplittingStrategyViewModel.Ratio,
                TransactionType = GhostOrderSplittingStrategyViewModel.TransactionType,
                OrderCommand = SmartTradeControlHelper.GetOrderCommand(GhostOrderSplittingStrategyViewModel.OrderCommand)
            };
            return config;
        }

        /// <summary>
        /// Fixed widths for the style methods; the next resize after _isVertical is set replaces
        /// them.
        /// </summary>
        private const int ControlWidthDiy = 108;
        private const int MouseOrderWarpPanelWidth = 180;
        private const int DiyWarpPanelWidth = 122;
        private const int DiyControlWidth = 120;
        private const int DiyOtherControlWidth = 103;
        private const int DiyWarpControlVerWidth = 185;
        private const int DiyOtherControlVerWidth = 80;

        /// <summary>
        /// Null until SetVerticalStyle or SetHorizontalStyle runs; RefreshGhostOrderControl returns
        /// early while it is null.
        /// </summary>
        private bool? _isVertical;

        public void SetControlStyle(SmartControlOriSource oriSource)
        {
            // Only MouseDiyOrder is restyled; other sources change nothing, and _isVertical is not
            // set.
            if (oriSource == SmartControlOriSource.MouseDiyOrder)
            {
                GhostOrderSplittingStrategyViewModel.ControlWidth = ControlWidthDiy;
                TextBoxExtension.SetBackgroundKey(tbTimeInterval, BrushKeys.F2);
                TextBoxExtension.SetBackgroundKey(tbRatio, BrushKeys.F2);
                TextBoxExtension.SetBackgroundKey(tbHandUp, BrushKeys.F2);
                TextBoxExtension.SetBackgroundKey(tbTimeInterval, BrushKeys.F2);
                this.GhostOrderSplittingStrategyViewModel.WarpPanelWidth = MouseOrderWarpPanelWidth;
            }
        }

        public void SetVerticalStyle()
        {
            // Setting the flag enables the resize path, and the next resize overwrites the widths
            // below.
            _isVertical = true;
            GhostOrderSplittingStrategyViewModel.WarpPanelWidth = DiyWarpPanelWidth;
            GhostOrderSplittingStrategyViewModel.ControlWidth = DiyControlWidth;
            this.tbRatio.Width = this.tbTimeInterval.Width = DiyOtherControlWidth;
            // 103 equals DiyOtherControlWidth, so the instruction box starts as wide as the other
            // inputs.
            this.tradingInstructionsBox.Width = 103;
            this.wpGhostOrderSplittingTimeInterval.Margin = new Thickness(0, 4, 0, 4);
        }

        public void SetHorizontalStyle()
        {
            _isVertical = false;
            GhostOrderSplittingStrategyViewModel.WarpPanelWidth = DiyWarpControlVerWidth;
            GhostOrderSplittingStrategyViewModel.ControlWidth = DiyOtherControlVerWidth;
            this.tbRatio.Width = this.tbTimeInterval.Width = DiyOtherControlVerWidth;
            // 80 equals DiyOtherControlVerWidth; unlike the iceberg panel, no stack orientation
            // changes here.
            this.tradingInstructionsBox.Width = 80;
            this.wpGhostOrderSplittingTimeInterval.Margin = new Thickness(0, 4, 0, 4);
        }
    }
}
