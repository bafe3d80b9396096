/*
 * Provides the input panel for a timed order split whose values become a TimeSlicingConfig. A view
 * model holds the interval, hands, follow-up settings and instruction type. The UserControl binds
 * to that view model, sizes and spaces its boxes, and builds the config. Each order-setting setter
 * stores the value, calls CbasCenter.SendCbas with its own event code and labels, and then raises
 * PropertyChanged. RefreshControl does nothing until SetVerticalStyle or SetHorizontalStyle has
 * been called. Choosing an instruction type disables the follow-up controls on screen, and
 * GetConfig drops follow-up in the same situation.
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

namespace Flight.Product {
    /// <summary>
    /// DataContext of TimeSlicingStrategyControl. Setters do not compare old and new values, so
    /// every assignment notifies the UI, and every order-setting assignment also calls SendCbas.
    /// </summary>
    public class TimeSlicingStrategyViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Layout-only: raises PropertyChanged but sends nothing through CbasCenter. Written by
        /// RefreshControl and the style methods.
        /// </summary>
        public int ControlWidth
        {
            get => _ControlWidth;
            set
            {
                _ControlWidth = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ControlWidth)));
            }
        }

        private int _ControlWidth = 80;

        public int WarpPanelWidth
        {

            get
            {
                return _warpPanelWidth;
            }

            set
            {
                _warpPanelWidth = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(WarpPanelWidth)));
            }
        }

        private int _warpPanelWidth = 230;

        private int _timeInterval = 1;

        public int TimeInterval
        {
            get { return _timeInterval; }
            set
            {
                _timeInterval = value;
                CbasCenter.SendCbas(4611, FKeyInput.Default, FMouseInput.Default, "算法拆单", "定时拆单", "委托间隔", "设置");
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TimeInterval)));
            }
        }

        private int _hands = 1;

        public int Hands
        {
            get { return _hands; }
            set
            {
                _hands = value;
                CbasCenter.SendCbas(4612, FKeyInput.Default, FMouseInput.Default, "算法拆单", "定时拆单", "子单手数", "设置");
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Hands)));
            }
        }

        private bool _isFollowUp = false;

        public bool IsFollowUp
        {
            get { return _isFollowUp; }
            set
            {
                _isFollowUp = value;
                // The last label depends on the new value: one string for checked and another for
                // cleared. Both transitions are reported.
                CbasCenter.SendCbas(4614, FKeyInput.Default, FMouseInput.Default, "算法拆单", "定时拆单", "追单", (value ? "勾选" : "取消"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsFollowUp)));
            }
        }

        private int _followUpPoints = 1;

        public int FollowUpPoints
        {
            get
            {
                return _followUpPoints;
            }
            set
            {
                _followUpPoints = value;
                CbasCenter.SendCbas(4615, FKeyInput.Default, FMouseInput.Default, "算法拆单", "定时拆单", "追单点数", "设置");
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FollowUpPoints)));
            }
        }

        private int _followUpTimes = 1;

        public int FollowUpTimes
        {
            get
            {
                return _followUpTimes;
            }
            set
            {
                _followUpTimes = value;
                CbasCenter.SendCbas(4616, FKeyInput.Default, FMouseInput.Default, "算法拆单", "定时拆单", "追单次数", "设置");
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FollowUpTimes)));
            }
        }

        /// <summary>
        /// Int form of the instruction type. GetOrderCommand converts it to Base.OrderCommand for
        /// the SendCbas label and in GetConfig.
        /// </summary>
        private int _orderCommand { get; set; } = 0;

        public int OrderCommand
        {
            get => _orderCommand;
            set
            {
                _orderCommand = value;
                CbasCenter.SendCbas(4613, FKeyInput.Default, FMouseInput.Default, "算法拆单", "定时拆单", "指令类型", SmartTradeControlHelper.GetOrderCommand(value).GetEnumDescription());
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(OrderCommand)));
            }
        }
    }

    /// <summary>
    /// TimeSlicingStrategyControl.xaml 的交互逻辑
    /// </summary>
    public partial class TimeSlicingStrategyControl : UserControl, ISmartTradeControl
    {
        private const int ControlWidthDiy = 108;
        private const int MouseOrderWarpPanelWidth = 180;

        private const int DiyWarpPanelWidth = 122;
        private const int DiyControlWidth = 120;
        private const int DiyOtherControlWidth = 103;

        private const int DiyWarpControlVerWidth = 185;
        private const int DiyOtherControlVerWidth = 80;

        /// <summary>
        /// Null until an orientation method runs. RefreshControl checks it and exits while it is
        /// unset.
        /// </summary>
        private bool? _isVertical = null;

		public TimeSlicingStrategyControl() {
			this.InitializeComponent();
			this.FontSize = 13;
			// The view model field is declared below, but field initializers run before the
			// constructor body, so DataContext receives the created instance.
			this.DataContext = this.TimeSlicingStrategyViewModel;
			this.SizeChanged += this.TimeSlicingStrategyControl_SizeChanged;
		}

		public TimeSlicingStrategyViewModel TimeSlicingStrategyViewModel = new TimeSlicingStrategyViewModel();

		public SmartTradeType SmartTradeType
		{
			get;set;
		}

		private void TimeSlicingStrategyControl_SizeChanged(object sender, SizeChangedEventArgs e) {
			var width = e.NewSize.Width;
			if (width <= 0) {
				return;
			}
			RefreshControl(width);
		}

		/// <summary>
		/// Same width arithmetic as the TWAP panel. Example: width 300 gives warpWidth 139;
		/// vertical sets ControlWidth 138 and boxes 122, while horizontal gives boxes 23, which
		/// also becomes ControlWidth.
		/// </summary>
		private void RefreshControl(double width) {
			if (!_isVertical.HasValue) {
				return;
			}
			var warpWidth = (int)((width - 22) / 2);
			int controlWidth;
			int textBoxWidth;
			if (_isVertical.Value) {
				controlWidth = warpWidth - 1;
				textBoxWidth = controlWidth - 16;
				TimeSlicingStrategyViewModel.ControlWidth = controlWidth;
			}
			else {
				controlWidth = warpWidth - 100;
				textBoxWidth = System.Math.Max(controlWidth - 16, 0);
				TimeSlicingStrategyViewModel.ControlWidth = textBoxWidth;
			}

			TimeSlicingStrategyViewModel.WarpPanelWidth = warpWidth; 
			// These margins are set on every resize regardless of orientation. After a resize,
			// horizontal mode loses the right margin of 20 set by SetHorizontalStyle, and vertical
			// mode's left margin of 4 on wpFollowUpTimes becomes 8.
			this.tbFollowUpPoints.Margin = new Thickness(0, 2, 0, 2);
			this.tbTimeInterval.Width = textBoxWidth;
			this.tradingInstructionsBox.Width = textBoxWidth;
			this.wpFollowUpTimes.Margin = new Thickness(8, 4, 0, 4);
		}

        /// <summary>
        /// Copies the view model into a new TimeSlicingConfig. The instruction type is converted
        /// first because it decides whether follow-up can stay on.
        /// </summary>
        public BaseSmartTradeConfig GetConfig()
        {
            var timeSlicingConfig = new TimeSlicingConfig();
            timeSlicingConfig.TimeInterval = TimeSlicingStrategyViewModel.TimeInterval;
            timeSlicingConfig.Hands = TimeSlicingStrategyViewModel.Hands;
			timeSlicingConfig.OrderCommand = SmartTradeControlHelper.GetOrderCommand(TimeSlicingStrategyViewModel.OrderCommand);
			// Any instruction type other than None forces IsFollowUp to false even if the box is
			// checked. This mirrors the UI, where such a selection disables the follow-up panel.
			if (timeSlicingConfig.OrderCommand != Base.OrderCommand.None)
			{
                //以上指令 不支持追单 需要关闭追单状态
                timeSlicingConfig.IsFollowUp = false;
			}
			else
			{
                timeSlicingConfig.IsFollowUp = TimeSlicingStrategyViewModel.IsFollowUp;
			}
            // Follow-up points and times are copied either way, so they reach the config even when
            // IsFollowUp was forced off.
            timeSlicingConfig.FollowUpPoints = TimeSlicingStrategyViewModel.FollowUpPoints;
            timeSlicingConfig.FollowUpTimes = TimeSlicingStrategyViewModel.FollowUpTimes;
            timeSlicingConfig.OrderCommand = SmartTradeControlHelper.GetOrderCommand(TimeSlicingStrategyViewModel.OrderCommand);
            return timeSlicingConfig;
        }

        public void SetControlStyle(SmartControlOriSource oriSource)
        {
            // Only the Diy source restyles: it narrows controls, gives four text boxes the F2
            // background and collapses borSplit. Other sources leave the panel unchanged.
            if (oriSource == SmartControlOriSource.Diy)
            {
                TimeSlicingStrategyViewModel.ControlWidth = ControlWidthDiy;
				TextBoxExtension.SetBackgroundKey(tbFollowUpPoints, BrushKeys.F2);
                TextBoxExtension.SetBackgroundKey(tbFollowUpTimes, BrushKeys.F2);
                TextBoxExtension.SetBackgroundKey(tbHand, BrushKeys.F2);
                TextBoxExtension.SetBackgroundKey(tbTimeInterval, BrushKeys.F2);
				borSplit.Visibility = Visibility.Collapsed;
                TimeSlicingStrategyViewModel.WarpPanelWidth = MouseOrderWarpPanelWidth;
            }
        }


		/// <summary>
		/// Enables RefreshControl with vertical sizing and sets fixed starting widths and margins.
		/// The next resize recalculates the widths from the actual size.
		/// </summary>
		public void SetVerticalStyle() {
			_isVertical = true;
            TimeSlicingStrategyViewModel.WarpPanelWidth = DiyWarpPanelWidth;
            TimeSlicingStrategyViewModel.ControlWidth = DiyControlWidth;
			this.tbFollowUpPoints.Margin = new Thickness(0, 2, 0, 2);
            this.tbTimeInterval.Width =  DiyOtherControlWidth;
            this.tradingInstructionsBox.Width = DiyOtherControlWidth;
            this.wpFollowUpTimes.Margin = new Thickness(4, 4, 0, 4);

        }

		/// <summary>
		/// Enables RefreshControl with horizontal sizing. The extra right margin on
		/// tbFollowUpPoints lasts only until the next resize resets it.
		/// </summary>
		public void SetHorizontalStyle() {
			_isVertical = false;

            TimeSlicingStrategyViewModel.WarpPanelWidth = DiyWarpControlVerWidth;
            TimeSlicingStrategyViewModel.ControlWidth = DiyOtherControlVerWidth;

            this.tbTimeInterval.Width = DiyOtherControlVerWidth;
            this.tradingInstructionsBox.Width = DiyOtherControlVerWidth;
			this.tbFollowUpPoints.Margin = new Thickness(0, 2, 20, 2);
			this.wpFollowUpTimes.Margin = new Thickness(8, 4, 0, 4);

        }


		/// <summary>
		/// Enables the follow-up panel only when the selected value is null or its text is "0". Any
		/// other selection disables it.
		/// </summary>
		private void tradingInstructionsBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			var value = ((ComboBox)sender).SelectedValue;
			// SelectionChanged can fire while the XAML is still loading, before wpFollowUp is
			// assigned, so that case is skipped.
			if (wpFollowUp == null)
				return;
			if (value != null && "0" != value.ToString())
				this.wpFollowUp.IsEnabled = false;
			else
				this.wpFollowUp.IsEnabled = true;
		}
	}

}
