/*
 * Hosts the VWAP parameter form for smart trading and turns its inputs into a VWAPConfig. The
 * control binds to a VWAPStrategyViewModel holding market-volume, lot, price type, next-order
 * command and follow-up settings. Each trade-parameter setter in that model reports through
 * CbasCenter.SendCbas and raises PropertyChanged. Layout widths come from fixed constants when the
 * owner calls SetControlStyle, SetVerticalStyle or SetHorizontalStyle, and from the current width
 * on later resizes once an orientation is set. GetConfig reads the model on demand and forces
 * follow-up off whenever a non-default next-order command is chosen.
 */
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Flight.Base;
using Flight.BusinessModule;
using Flight.Product.Controls;
using Flight.Sdk;
using Privotec.Interface;
using Privotec.UI;
using Privotec.UI.Controls;
using Jalsavan.Sdk;

namespace Flight.Product
{
    /// <summary>
    /// VWAPStrategyControl.xaml 的交互逻辑
    /// </summary>
    public partial class VWAPStrategyControl : UserControl, ISmartTradeControl
    {
        /// <summary>
        /// Fixed pixel widths used by the style methods; once an orientation is set, the next
        /// resize replaces them with computed widths.
        /// </summary>
        private const int ControlWidthDiy = 108;
        private const int MouseOrderWarpPanelWidth = 180;
        private const int DiyWarpPanelWidth = 122;
        private const int DiyControlWidth = 120;
        private const int DiyOtherControlWidth = 103;
        private const int DiyWarpControlVerWidth = 185;
        private const int DiyOtherControlVerWidth = 80;
      
        /// <summary>
        /// Public field that serves as DataContext, so bindings and GetConfig read the same
        /// instance.
        /// </summary>
        public VWAPStrategyViewModel VWAPStrategyViewMode = new VWAPStrategyViewModel();

        
        public SmartTradeType SmartTradeType { get; set; } = SmartTradeType.VWAP;

        /// <summary>
        /// VWAP
        /// </summary>
        public VWAPStrategyControl()
        {
            this.InitializeComponent();
            this.FontSize = 13;
            this.DataContext = VWAPStrategyViewMode;
            SizeChanged += VWAPStrategyControl_SizeChanged;
            // The initial price type comes from the StockOption default-order-price setting;
            // assigning OrderType also makes the model send its report during construction.
            string orderStrPrice =  AppService.ConfigAccessor.GetTradeSettingProperty<string>(s => s.DefaultOrderPrice, ProductClass.StockOption);
            VWAPStrategyViewMode.OrderType = SmartTradeControlHelper.GetOrderType(orderStrPrice);
        }

        /// <summary>
        /// Null until SetVerticalStyle or SetHorizontalStyle runs; while null, resizes change
        /// nothing.
        /// </summary>
        private bool? _isVertical;
        private void VWAPStrategyControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double width = e.NewSize.Width;
            // Ignores zero or negative widths so no layout values are computed from them.
            if (width <= 0)
            {
                return;
            }

            RefreshControl(width);
        }

        private void RefreshControl(double width)
        {
            if (!this._isVertical.HasValue)
            {
                return;
            }

            // Two columns share the width after a 22-pixel reserve; the cast truncates before
            // integer division, e.g. width 400.6 gives (int)378.6 = 378, then 378 / 2 = 189.
            int warpPanelWidth = (int)(width - 22) /2;
            int controlWidth;
            int controlWidthEx;
             // Vertical with width 400 gives controlWidth 188 and inner width 172, and the model's
             // ControlWidth takes 188. Horizontal gives 189 - 100 = 89 and inner width 73, clamped
             // at 0, and ControlWidth takes 73.
             if (this._isVertical.Value)
                {
                    controlWidth = warpPanelWidth - 1;
                    controlWidthEx = controlWidth - 16;
                    VWAPStrategyViewMode.ControlWidth = controlWidth;
                }
                else
                {
                    controlWidth = warpPanelWidth - 100;
                    controlWidthEx = System.Math.Max(controlWidth - 16, 0);
                    VWAPStrategyViewMode.ControlWidth = controlWidthEx;
                }

            VWAPStrategyViewMode.WarpPanelWidth = warpPanelWidth;

            // These margins are applied in both orientations, replacing those set by the style
            // methods.
            this.tbFollowUpPoints.Margin = new Thickness(0, 2, 0, 2);
            // The hand, market-volume and instruction boxes share the inner width.
            this.tbHand.Width = this.tbMarketDealing.Width= controlWidthEx;
            this.tradingInstructionsBox.Width=  controlWidthEx;
            this.wpFollowUpTimes.Margin = new Thickness(8, 4, 0, 4);
        }

        #region ISmartTradeUI
        /// <summary>
        /// Builds a new VWAPConfig on each call from the current model values, with no range checks
        /// here.
        /// </summary>
        public BaseSmartTradeConfig GetConfig()
        {
            var config = new VWAPConfig();

            config.MarketDealing = VWAPStrategyViewMode.MarketDealing;

            config.Hands = VWAPStrategyViewMode.Hands;

            config.OrderType = SmartTradeControlHelper.GetOrderType(VWAPStrategyViewMode.OrderType);

            // Converted before the follow-up decision, which depends on whether the command is
            // Default.
            config.OrderCommand =  SmartTradeControlHelper.GetOrderCommand( VWAPStrategyViewMode.OrderCommand);
            if (config.OrderCommand != Base.OrderCommand.Default)
            {
                // 如果下笔委托不为默认，则追单为否，禁用追单项
                config.IsFollowUp = false;
            }
            else
            {
                config.IsFollowUp = VWAPStrategyViewMode.IsFollowUp;
            }

            // Points and times are copied even when follow-up is forced off.
            config.FollowUpPoints = VWAPStrategyViewMode.FollowUpPoints;

            config.FollowUpTimes = VWAPStrategyViewMode.FollowUpTimes;

            config.OrderCommand = SmartTradeControlHelper.GetOrderCommand(VWAPStrategyViewMode.OrderCommand);
            return config;
        }
        /// <inheritdoc/>
        public void SetControlStyle(SmartControlOriSource oriSource)
        {
            // 设置下单器模式
            if (oriSource == SmartControlOriSource.QuoteOrder)
            {
                // Only the QuoteOrder source changes anything; any other source leaves the layout
                // as is. This does not set _isVertical, so resizes won't recompute these widths
                // until an orientation method runs.
                VWAPStrategyViewMode.ControlWidth = ControlWidthDiy;
                this.tbFollowUpPoints.SetBackgroundKey(BrushKeys.F2);
                this.tbFollowUpTimes.SetBackgroundKey(BrushKeys.F2);
                this.tbHand.SetBackgroundKey(BrushKeys.F2);
                this.tbMarketDealing.SetBackgroundKey(BrushKeys.F2);

                VWAPStrategyViewMode.WarpPanelWidth = MouseOrderWarpPanelWidth;
            }
        }
        /// <inheritdoc/>
        public void SetVerticalStyle()
        {
            // Setting the flag lets RefreshControl run on later resizes, which then overwrite the
            // fixed widths below. This method does not recompute from the current width itself.
            this._isVertical = true;

            VWAPStrategyViewMode.WarpPanelWidth = DiyWarpPanelWidth;
            VWAPStrategyViewMode.ControlWidth = DiyControlWidth;

            this.tbFollowUpPoints.Margin = new Thickness(0, 2, 0, 2);

            this.tbHand.Width = this.tbMarketDealing.Width = DiyOtherControlWidth;
            this.tradingInstructionsBox.Width = DiyOtherControlWidth;
            this.wpFollowUpTimes.Margin = new Thickness(4, 4, 0, 4);
        }
        /// <inheritdoc/>
        public void SetHorizontalStyle()
        {
            // Horizontal uses a wider panel (185) but narrower fields (80) than vertical, plus a
            // 20-pixel right margin after the follow-up points box.
            this._isVertical = false;
            VWAPStrategyViewMode.WarpPanelWidth = DiyWarpControlVerWidth;
            VWAPStrategyViewMode.ControlWidth = DiyOtherControlVerWidth;
            this.tbHand.Width = this.tbMarketDealing.Width = DiyOtherControlVerWidth;

            this.tradingInstructionsBox.Width = DiyOtherControlVerWidth;

            this.tbFollowUpPoints.Margin = new Thickness(0, 2, 20, 2);

            this.wpFollowUpTimes.Margin = new Thickness(8, 4, 0, 4);
        }

        #endregion

        private void tradingInstructionsBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            object selectedValue = (sender as ComboBox).SelectedValue;
            // wpFollowUp can be null if the event fires while the XAML is still loading, so the
            // handler exits then.
            if (this.wpFollowUp == null)
            {
                return;
            }

            // 下笔委托不为默认时禁用追单项
            if (selectedValue != null && "0" != selectedValue.ToString())
            {
                // Any non-null selected value other than "0" disables the follow-up panel; a null
                // selection re-enables it. This mirrors GetConfig forcing IsFollowUp off for a
                // non-default command.
                this.wpFollowUp.IsEnabled = false;
                return;
            }

            this.wpFollowUp.IsEnabled = true;
        }
    }
    /// <summary>
    /// VWAP 参数
    /// </summary>
    public class VWAPStrategyViewModel : INotifyPropertyChanged
    {
        // 控件总宽度
        private int _controlWidthVWAP = 80;
        // 参数框宽度
        private int _warpPanelWidthVWAP = 230;
      
        // 市场每成交数量
        private int _marketDealingVWAP = 1;

        // 子单手数
        private int _handsVWAP = 1;

        // 委托价类型
        private int _orderTypeVWAP = 2;

        // 下笔委托
        private int _orderCommandVWAP { get; set; }

        // 追单
        private bool _isFollowUpVWAP;

        // 追单点数
        private int _followUpPointsVWAP = 1;
        // 追单次数
        private int _followUpTimesVWAP = 1;
        
        /// <summary>
        /// Setters raise this without comparing to the old value, so assigning an unchanged value
        /// still notifies bindings and, for trade parameters, still calls SendCbas.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        // 控件总宽度
        public int ControlWidth
        {
            // ControlWidth and WarpPanelWidth are layout values only: they raise PropertyChanged
            // but send no CbasCenter report.
            get => _controlWidthVWAP;
            set 
            {
                _controlWidthVWAP = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ControlWidth)));
            }
        }
        // 参数框宽度
        public int WarpPanelWidth
        {
            get => _warpPanelWidthVWAP;
            set
            {
                _warpPanelWidthVWAP = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(WarpPanelWidth)));
            }
        }
       
        // 市场每成交数量
        public int MarketDealing
        {
            get => _marketDealingVWAP;
            set
            {
                _marketDealingVWAP = value;
                // For count fields the report ends with a fixed element rather than the new
                // number.
                CbasCenter.SendCbas(5889, FKeyInput.SmarkTrade, FMouseInput.Undefine, new string[] { "算法拆单", "VWAP", "市场每成交数量", "设置" });
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(MarketDealing)));
            }
        }

        // 子单手数
        public int Hands
        {
            get => _handsVWAP;
            set
            {
                _handsVWAP = value;
                CbasCenter.SendCbas(5889, FKeyInput.SmarkTrade, FMouseInput.Undefine, new string[] { "算法拆单", "VWAP", "子单手数", "设置" });
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Hands)));
            }
        }

        // 委托价类型
        public int OrderType
        {
            get => _orderTypeVWAP;
            set
            {
                _orderTypeVWAP = value;
                // The report includes the description of the converted price type, so GetOrderType
                // runs on every assignment, including the constructor's.
                CbasCenter.SendCbas(5891, FKeyInput.SmarkTrade, FMouseInput.Undefine, new string[] { "算法拆单", "VWAP", "委托价类型",SmartTradeControlHelper.GetOrderType(value).GetEnumDescription() });
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(OrderType)));
            }
        }

        // 追单
        public bool IsFollowUp
        {
            get => _isFollowUpVWAP;
            set
            {
                _isFollowUpVWAP = value;
                // The final report element reflects the new checkbox state.
                CbasCenter.SendCbas(5893, FKeyInput.SmarkTrade, FMouseInput.Undefine, new string[] { "算法拆单", "VWAP", "追单", value ? "勾选" : "取消" });
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsFollowUp)));
            }
        }
        // 追单点数
        public int FollowUpPoints
        {
            get => _followUpPointsVWAP;
            set
            {
                _followUpPointsVWAP = value;
                CbasCenter.SendCbas(5894, FKeyInput.SmarkTrade, FMouseInput.Undefine, new string[] { "算法拆单", "VWAP", "追单点数", "设置" });
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FollowUpPoints)));
            }
        }
        // 追单次数
        public int FollowUpTimes
        {
            get => _followUpTimesVWAP;
            set
            {
                _followUpTimesVWAP = value;
                CbasCenter.SendCbas(5895, FKeyInput.SmarkTrade, FMouseInput.Undefine, new string[] { "算法拆单", "VWAP", "追单次数", "设置" });
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FollowUpTimes)));
            }
        }

        // 下笔委托
        public int OrderCommand
        {
            get => _orderCommandVWAP;
            set
            {
                // The backing value starts at 0 from the auto-property default; each assignment
                // sends the description of the converted command.
                _orderCommandVWAP = value;
                CbasCenter.SendCbas(5892, FKeyInput.SmarkTrade, FMouseInput.Undefine, new string[] { "算法拆单", "TWAP", "指令类型", SmartTradeControlHelper.GetOrderCommand(value).GetEnumDescription()});
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(OrderCommand)));
            }
        }
    }

}
