/*
 * Provides the input panel whose values become a TWAPConfig. A view model holds the values, and
 * the UserControl binds to it, sizes its boxes and builds the config. Each view model setter for
 * an order setting stores the value, calls CbasCenter.SendCbas with its own event code and labels,
 * and raises PropertyChanged. That call therefore runs for every assignment, including ones made
 * in code. RefreshControl does nothing until the host calls SetVerticalStyle or
 * SetHorizontalStyle. GetConfig reads the view model at the moment it is called.
 */
using Flight.Base;
using Flight.BusinessModule;
using Flight.Product.Controls;
using Flight.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Flight.Product
{
    /// <summary>
    /// Bound as the control's DataContext. No setter compares the new value with the old one, so
    /// assigning an unchanged value still raises PropertyChanged and, for the order settings, still
    /// calls SendCbas.
    /// </summary>
    public class TWAPStrategyViewModel : INotifyPropertyChanged {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Layout-only value: unlike the order settings it raises PropertyChanged without calling
        /// SendCbas. It is written by RefreshControl and the style methods.
        /// </summary>
        public int ControlWidth
        {
            get => _controlWidthTWAP;
            set
            {
                _controlWidthTWAP = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ControlWidth)));
            }
        }

        /// <summary>
        /// Stays at 80 until a style method or a resize overwrites it.
        /// </summary>
        private int _controlWidthTWAP = 80;

        public int WarpPanelWidth
        {

            get
            {
                return _warpPanelWidthTWAP;
            }

            set
            {
                _warpPanelWidthTWAP = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(WarpPanelWidth)));
            }
        }

        private int _warpPanelWidthTWAP = 230;

        private int _durationTWAP = 1;

        public int Duration
        {
            get { return _durationTWAP; }
            set
            {
                _durationTWAP = value;
                CbasCenter.SendCbas(5633, FKeyInput.Default, FMouseInput.Default, "算法拆单", "TWAP", "运行时间", "设置");
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Duration)));
            }
        }

        private int _handsUpLimitTWAP = 1;

        public int HandsUpLimit
        {
            get { return _handsUpLimitTWAP; }
            set
            {
                _handsUpLimitTWAP = value;
                CbasCenter.SendCbas(5634, FKeyInput.Default, FMouseInput.Default, "算法拆单", "TWAP", "子单上限", "设置");
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HandsUpLimit)));
            }
        }
        private int _timeInterval = 1;

        public int TimeInterval
        {
            get
            {
                return _timeInterval;
            }
            set
            {
                _timeInterval = value;
                CbasCenter.SendCbas(5636, FKeyInput.Default, FMouseInput.Default, "算法拆单", "TWAP", "下单间隔", "设置");
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TimeInterval)));
            }
        }
        /// <summary>
        /// Kept as an int for binding. SmartTradeControlHelper.GetOrderType converts it both for
        /// the SendCbas label and in GetConfig. The default of 2 is replaced in the control's
        /// constructor.
        /// </summary>
        private int _orderTypeTWAP = 2;

        public int OrderType
        {
            get
            {
                return _orderTypeTWAP;
            }
            set
            {
                _orderTypeTWAP = value;
                CbasCenter.SendCbas(5635, FKeyInput.Default, FMouseInput.Default, "算法拆单", "TWAP", "委托价类型", SmartTradeControlHelper.GetOrderType(value).GetEnumDescription());
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(OrderType)));
            }
        }

        private int _orderCommandTWAP { get; set; } = 0;

        public int OrderCommand
        {
            get => _orderCommandTWAP;
            set
            {
                _orderCommandTWAP = value;
                CbasCenter.SendCbas(5637, FKeyInput.Default, FMouseInput.Default, "算法拆单", "TWAP", "指令类型", SmartTradeControlHelper.GetOrderCommand(value).GetEnumDescription());
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(OrderCommand)));
            }
        }
    }



    /// <summary>
    /// TWAPStrategyControl.xaml 的交互逻辑
    /// </summary>
    public partial class TWAPStrategyControl : UserControl, ISmartTradeControl
    {

        /// <summary>
        /// Fixed widths applied by SetControlStyle and the two orientation methods. Once an
        /// orientation is set, RefreshControl replaces them on the next resize.
        /// </summary>
        private const int ControlWidthDiy = 108;
        private const int MouseOrderWarpPanelWidth = 180;

        private const int DiyWarpPanelWidth = 122;
        private const int DiyControlWidth = 120;
        private const int DiyOtherControlWidth = 103;

        private const int DiyWarpControlVerWidth = 185;
        private const int DiyOtherControlVerWidth = 80;

        /// <summary>
        /// Null means no orientation has been chosen yet. RefreshControl returns early in that
        /// state, so resizes before SetVerticalStyle or SetHorizontalStyle change nothing.
        /// </summary>
        private bool? _isVertical = null;

        public SmartTradeType SmartTradeType { get; set; } = SmartTradeType.TWAP;

		/// <summary>
		/// A public field created before the constructor body runs and handed to DataContext there.
		/// Assigning a new instance to the field later would not rebind the XAML.
		/// </summary>
		public TWAPStrategyViewModel TWAPStrategyViewModel = new TWAPStrategyViewModel();

		public TWAPStrategyControl() {
			this.InitializeComponent();
			this.FontSize = 13;
			this.DataContext = this.TWAPStrategyViewModel;
			this.SizeChanged += this.TWAPStrategyControl_SizeChanged;

            // Reads the configured default order price for ProductClass.CFD and maps it to the int
            // form. Because this goes through the OrderType setter, SendCbas is already called
            // during construction.
            var orderPriceDefault = Jalsavan.Sdk.AppService.ConfigAccessor.GetTradeSettingProperty((ProductTradeSettings s) => s.DefaultOrderPrice, ProductClass.CFD);
            TWAPStrategyViewModel.OrderType = SmartTradeControlHelper.GetOrderType(orderPriceDefault);
        }

		/// <summary>
		/// Zero or negative widths, which can occur while the control is collapsed, are ignored so
		/// the width arithmetic never runs on them.
		/// </summary>
		private void TWAPStrategyControl_SizeChanged(object sender, SizeChangedEventArgs e) {
			var width = e.NewSize.Width;
			if (width <= 0) {
				return;
			}
			RefreshControl(width);
		}

		private void RefreshControl(double width) {
			if (!_isVertical.HasValue) {
				return;
			}
			// Half of the width left after subtracting 22, truncated. Example: width 300 gives
			// (300 - 22) / 2 = 139.
			var warpWidth = (int)((width - 22) / 2);
			int controlWidth;
			int textBoxWidth;
			if (_isVertical.Value) {
				// Vertical: with warpWidth 139, controlWidth is 138 and the boxes get 122. There
				// is no lower bound here, unlike the horizontal branch.
				controlWidth = warpWidth - 1;
				textBoxWidth = controlWidth - 16;
				TWAPStrategyViewModel.ControlWidth = controlWidth;
			}
			else {
				// Horizontal: with warpWidth 139, controlWidth is 39 and the boxes get 23. With
				// width 200, warpWidth is 89, 89 - 100 - 16 = -27, and Max clamps the result to 0.
				controlWidth = warpWidth - 100;
				textBoxWidth = System.Math.Max(controlWidth - 16, 0);
				// In this branch the view model receives the box width, not controlWidth.
				TWAPStrategyViewModel.ControlWidth = textBoxWidth;
			}

			TWAPStrategyViewModel.WarpPanelWidth = warpWidth;
			this.tbTime.Width = textBoxWidth;
			this.tbHandDown.Width = textBoxWidth;
			this.tradingInstructionsBox.Width = textBoxWidth;
		}

        /// <summary>
        /// Builds a new TWAPConfig from the current view model values on each call. The int order
        /// type and command go through SmartTradeControlHelper.
        /// </summary>
        public BaseSmartTradeConfig GetConfig()
        {
            var twapConfig = new TWAPConfig()
            {
                OrderType = SmartTradeControlHelper.GetOrderType(TWAPStrategyViewModel.OrderType),
                Duration = TWAPStrategyViewModel.Duration,
                HandsUpLimit = TWAPStrategyViewModel.HandsUpLimit,
                TimeInterval = TWAPStrategyViewModel.TimeInterval
            };
			twapConfig.OrderCommand = SmartTradeControlHelper.GetOrderCommand(TWAPStrategyViewModel.OrderCommand);
			return twapConfig;
        }

        /// <summary>
        /// Only the Diy source changes anything. It sets a narrower control width, the F2
        /// background on three text boxes and a 180 wrap width. Any other source leaves the current
        /// styling untouched.
        /// </summary>
        public void SetControlStyle(SmartControlOriSource oriSource)
        {
            if (oriSource == SmartControlOriSource.Diy)
            {
                TWAPStrategyViewModel.ControlWidth = ControlWidthDiy;
				TextBoxExtension.SetBackgroundKey(tbHandUp, BrushKeys.F2);
                TextBoxExtension.SetBackgroundKey(tbHandDown, BrushKeys.F2);
                TextBoxExtension.SetBackgroundKey(tbTime, BrushKeys.F2);
				TWAPStrategyViewModel.WarpPanelWidth = MouseOrderWarpPanelWidth;
            }
        }
        /// <summary>
        /// Sets the orientation flag that enables RefreshControl and applies fixed widths.
        /// tbHandDown keeps its width until the next resize.
        /// </summary>
        public void SetVerticalStyle() {
            _isVertical = true;
            TWAPStrategyViewModel.WarpPanelWidth = DiyWarpPanelWidth;
            TWAPStrategyViewModel.ControlWidth = DiyControlWidth;

            this.tbTime.Width = DiyOtherControlWidth;
            this.tradingInstructionsBox.Width = DiyOtherControlWidth;
		}

		public void SetHorizontalStyle() {
			_isVertical = false;

			TWAPStrategyViewModel.WarpPanelWidth = DiyWarpControlVerWidth;
			TWAPStrategyViewModel.ControlWidth = DiyOtherControlVerWidth;

            this.tbTime.Width = DiyOtherControlVerWidth;
            this.tradingInstructionsBox.Width = DiyOtherControlVerWidth;
		}

	}
}
