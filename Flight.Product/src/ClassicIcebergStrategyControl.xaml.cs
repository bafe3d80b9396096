/*
 * Hosts the input panel for the classic iceberg smart-trade strategy and uses a
 * ClassicIcebergStrategyViewModel as its DataContext, so user edits land in the view model and
 * GetConfig later copies them into a ClassicIcebergConfig. The transaction type chosen in
 * orderConditionSelectControl decides which of the complete, partial, ratio and time-interval
 * parts are visible. A host picks a layout with SetControlStyle, SetVerticalStyle or
 * SetHorizontalStyle, which apply fixed widths at once. After an orientation is set, every later
 * resize recomputes the panel and box widths from the new control width.
 */
using Flight.BusinessModule;
using System;
using System.Windows;
using System.Windows.Controls;
using Flight.Product.Controls;
using Jalsavan.Sdk;
using Flight.Sdk;
using Flight;
using Flight.Base;
using Privotec.UI.Controls;
namespace Flight.Product
{
    /// <summary>
    /// ClassicIcebergStrategyControl.xaml 的交互逻辑
    /// </summary>
    public partial class ClassicIcebergStrategyControl : UserControl, ISmartTradeControl
    {
        /// <summary>
        /// Fixed pixel widths applied by SetControlStyle and the two orientation setters; once an
        /// orientation is set, the next SizeChanged replaces them with values computed in
        /// RefreshClassicIcebergControl.
        /// </summary>
        private const int ControlWidthDiy = 108;
        private const int MouseOrderWarpPanelWidth = 180;
        private const int DiyWarpPanelWidth = 122;
        private const int DiyControlWidth = 120;
        private const int DiyOtherControlWidth = 103;
        /// <summary>
        /// Used by SetHorizontalStyle as the panel width, with DiyOtherControlVerWidth as the box
        /// width.
        /// </summary>
        private const int DiyWarpControlVerWidth = 185;
        private const int DiyOtherControlVerWidth = 80;

        /// <summary>
        /// Null until SetVerticalStyle or SetHorizontalStyle runs; while it is null, resizes change
        /// no widths.
        /// </summary>
        private bool? _isVertical = null;
        /// <summary>
        /// 智能交易策略
        /// </summary>
        public SmartTradeType SmartTradeType { get; set; } = SmartTradeType.ClassicIceberg;

        /// <summary>
        /// 经典冰山的ViewModel
        /// </summary>
        public ClassicIcebergStrategyViewModel ClassicIcebergStrategyViewModel = new ClassicIcebergStrategyViewModel();
        public ClassicIcebergStrategyControl()
        {
            InitializeComponent();
            FontSize = 13;
            DataContext = ClassicIcebergStrategyViewModel;
            // Shows the parts for the view model's starting TransactionType, the enum's default
            // value, before any selection event can arrive.
            SetClassicIcebergControlStatus(ClassicIcebergStrategyViewModel.TransactionType);

            orderConditionSelectControl.TransactionTypeChanged += OrderConditionSelectControl_TransactionTypeChanged;
            SizeChanged += ClassicIcebergStrategyControl_SizeChanged;
        }

        private void ClassicIcebergStrategyControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var controlWidth = e.NewSize.Width;
            // Zero or negative widths are ignored, so the formulas below only receive real sizes.
            if (controlWidth <= 0)
            {
                return;
            }
            RefreshClassicIcebergControl(controlWidth);
        }
        private void RefreshClassicIcebergControl(double width)
        {
            if (!_isVertical.HasValue)
            {
                return;
            }
            // Halves the width left after a 22-pixel allowance, truncated to an int; for example,
            // a 422-wide control gives (422 - 22) / 2 = 200.
            int warpPanelWidth = (int)((width - 22) / 2);
            int controlWidth;
            int comControlWidth;
            // Vertical: with warpPanelWidth 200, the view model's ControlWidth becomes 199 and the
            // ratio, interval and instruction boxes get 183.
            if (_isVertical.Value)//竖向
            {
                controlWidth = warpPanelWidth - 1;
                comControlWidth = controlWidth - 16;
                ClassicIcebergStrategyViewModel.ControlWidth = controlWidth;
            }//横向
            else
            {
                // Horizontal reserves 100 pixels of each half, and the view model gets the same
                // narrowed width as the boxes: 200 gives 100, then 84, while a 100-wide control
                // gives 39, then -61, clamped to 0.
                controlWidth = warpPanelWidth - 100;
                comControlWidth = Math.Max(controlWidth - 16, 0);

                ClassicIcebergStrategyViewModel.ControlWidth = comControlWidth;
            }
            ClassicIcebergStrategyViewModel.WarpPanelWidth = warpPanelWidth;
            // The chained assignment gives the ratio and time-interval boxes the same width.
            tbRatio.Width = tbTimeInterval.Width = comControlWidth;
            tradingInstructionsBox.Width = comControlWidth;

            // The ratio panel margin is reset on every refresh, whichever orientation is active.
            wpClassicIcebergRatio.Margin = new Thickness(0, 4, 6, 4);
            
        }
        private void OrderConditionSelectControl_TransactionTypeChanged(TransactionType transactionType)
        {
            SetClassicIcebergControlStatus(transactionType);
            // The selected type is stored in the view model, where GetConfig reads it.
            ClassicIcebergStrategyViewModel.TransactionType = transactionType;

            //CBAS
            CbasCenter.SendCbas(4625, FKeyInput.Value_3, FMouseInput.Value_0, "算法拆单", "经典冰山", "下笔委托条件", transactionType.GetEnumDescription());
        }
        private void SetClassicIcebergControlStatus(TransactionType transactionType)
        {
            // All four optional parts are collapsed first, so only the ones named by the new type
            // stay visible; a type with no case below leaves all of them hidden.
            txtClassicIcebergCompleteTransaction.Visibility = Visibility.Collapsed;
            txtClassicIcebergPartialTransaction.Visibility = Visibility.Collapsed;
            wpClassicIcebergRatio.Visibility = Visibility.Collapsed;
            wpClassicIcebergTimeInterval.Visibility = Visibility.Collapsed;

            switch (transactionType)
            {
                case TransactionType.CompleteTransaction:
                    txtClassicIcebergCompleteTransaction.Visibility = Visibility.Visible;
                    break;
                case TransactionType.PartialTransaction:
                    txtClassicIcebergPartialTransaction.Visibility = Visibility.Visible;
                    break;
                // Condition1 shows only the ratio input, Condition2 only the time interval, and
                // Condition3 both.
                case TransactionType.Condition1:
                    wpClassicIcebergRatio.Visibility = Visibility.Visible;
                    break;
                case TransactionType.Condition3:
                    wpClassicIcebergRatio.Visibility = Visibility.Visible;
                    wpClassicIcebergTimeInterval.Visibility = Visibility.Visible;
                    break;
                case TransactionType.Condition2:
                    wpClassicIcebergTimeInterval.Visibility = Visibility.Visible;
                    break;
            }

            // Keeps the view model in step even when called from the constructor, before any
            // selection event has fired.
            ClassicIcebergStrategyViewModel.TransactionType = transactionType;
        }
        public BaseSmartTradeConfig GetConfig()
        {
            // Builds a fresh config from the view model's current values on each call;
            // OrderCommand is held as an int and converted here by
            // SmartTradeControlHelper.GetOrderCommand.
            return new ClassicIcebergConfig()
            {
                TimeInterval = ClassicIcebergStrategyViewModel.TimeInterval,
                Hands = ClassicIcebergStrategyViewModel.Hands,
                Ratio = ClassicIcebergStrategyViewModel.Ratio,
                OrderCommand = SmartTradeControlHelper.GetOrderCommand(ClassicIcebergStrategyViewModel.OrderCommand),
                TransactionType = ClassicIcebergStrategyViewModel.TransactionType,
            };
        }

        public void SetControlStyle(SmartControlOriSource oriSource)
        {
            // Only the mouse-trading source changes anything; any other source leaves widths and
            // backgrounds as they are.
            if (oriSource == SmartControlOriSource.MouseTrading)
            {
                ClassicIcebergStrategyViewModel.ControlWidth = ControlWidthDiy;

                tbTimeInterval.SetBackgroundKey(Privotec.UI.BrushKeys.F2);
                tbRatio.SetBackgroundKey(Privotec.UI.BrushKeys.F2);
                tbHand.SetBackgroundKey(Privotec.UI.BrushKeys.F2);
                tbTimeInterval.SetBackgroundKey(Privotec.UI.BrushKeys.F2);

                // This fixed width holds until an orientation setter runs, or until a resize after
                // one.
                ClassicIcebergStrategyViewModel.WarpPanelWidth = MouseOrderWarpPanelWidth;
            }
        }

        public void SetVerticalStyle()
        {
            // Setting the flag turns on size-based recalculation, so the fixed widths below hold
            // only until the next SizeChanged event.
            _isVertical = true;
            ClassicIcebergStrategyViewModel.WarpPanelWidth = DiyWarpPanelWidth;
            ClassicIcebergStrategyViewModel.ControlWidth = DiyControlWidth;
            tbRatio.Width = tbTimeInterval.Width = DiyOtherControlWidth;
            tradingInstructionsBox.Width = DiyOtherControlWidth;

            wpClassicIcebergTimeInterval.Margin = new Thickness(0, 4, 0, 4);
        }

        public void SetHorizontalStyle()
        {
            // Works like SetVerticalStyle, but later resizes use the horizontal formula.
            _isVertical = false;
            ClassicIcebergStrategyViewModel.WarpPanelWidth = DiyWarpControlVerWidth;
            ClassicIcebergStrategyViewModel.ControlWidth = DiyOtherControlVerWidth;
            tbRatio.Width = tbTimeInterval.Width = DiyOtherControlVerWidth;
            tradingInstructionsBox.Width = DiyOtherControlVerWidth;

            wpClassicIcebergTimeInterval.Margin = new Thickness(0, 4, 0, 4);
        }
    }
}
