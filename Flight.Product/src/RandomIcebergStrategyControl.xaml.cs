/*
 * Code-behind for the random iceberg split-order settings panel, with a
 * RandomIcebergStrategyViewModel as its DataContext. When orderConditionSelectControl raises
 * TransactionTypeChanged, the panel shows only the input groups that type uses, stores the type in
 * the view model and reports the choice through CbasCenter. Widths are set in two steps:
 * SetVerticalStyle or SetHorizontalStyle apply fixed widths and pick a layout, and each later
 * SizeChanged recomputes widths from the actual width for that layout. GetConfig copies the view
 * model's current values into a RandomIcebergConfig.
 */
using System.Windows;
using Flight.Base;
using Flight.BusinessModule;
using SmartTradeType = Flight.BusinessModule.SmartTradeType;
using Flight.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using System.Windows.Controls;

namespace Flight.Product
{
    /// <summary>
    /// 随机冰山策略交互逻辑
    /// </summary>
    public partial class RandomIcebergStrategyControl : ISmartTradeControl
    {
        #region Const

        private const int ControlWidthDiy = 108; // 控件宽度
        private const int MouseOrderWarpPanelWidth = 180; // 鼠标下单菜单栏宽度
        private const int DiyWarpPanelWidth = 122; // 竖
        private const int DiyControlWidth = 120; // 竖
        private const int DiyOtherControlWidth = 103; // 竖
        private const int DiyWarpControlVerWidth = 185; // 横
        private const int DiyOtherControlVerWidth = 80; // 横

        #endregion Const
        /// <summary>
        /// 适配竖布局标识
        /// </summary>
        private bool? _isVertical;

        /// <summary>
        /// Created once and shared: it is the DataContext for the XAML bindings and the object
        /// every method here reads and writes.
        /// </summary>
        public RandomIcebergStrategyViewModel RandomIcebergStrategyViewModel = new RandomIcebergStrategyViewModel();

        #region Property
        /// <summary>
        /// 拆单类型
        /// </summary>
        public SmartTradeType SmartTradeType { get; set; } = SmartTradeType.RandomIceBerg;
        #endregion Property

        #region Method

        /// <summary>
        /// 构造
        /// </summary>
        public RandomIcebergStrategyControl()
        {
            InitializeComponent();
            FontSize = 13;
            DataContext = RandomIcebergStrategyViewModel;
            // Applies the view model's initial TransactionType before the event is hooked, so the
            // visible fields match it from the start.
            SetRandomIcebergControlStatus(RandomIcebergStrategyViewModel.TransactionType);
            orderConditionSelectControl.TransactionTypeChanged += OrderConditionSelectControl_TransactionTypeChanged;
            SizeChanged += RandomIcebergStrategyControl_SizeChanged;
        }

        private void RandomIcebergStrategyControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var width = e.NewSize.Width;
            // Ignores widths of zero or less, which would give meaningless sizes below.
            if (width <= 0) return;
            //注： 处理弹窗界面自适应
            RefreshRandomIcebergControl(width);
        }

        private void RefreshRandomIcebergControl(double width)
        {
            // Does nothing until SetVerticalStyle or SetHorizontalStyle has picked a layout, so a
            // control styled only by SetControlStyle keeps its fixed widths.
            if (!_isVertical.HasValue) return;
            // The cast applies before the division, so this is integer division: width 300 gives
            // (int)278 / 2 = 139.
            var warpPanelWidth = (int)(width - 22) / 2;
            int controlWidth, wpControlWidth;
            // With width 300, vertical gives controlWidth 138 and wpControlWidth 122 and stores
            // 138. Horizontal gives 39 and 23 and stores 23. Horizontal clamps at 0: width 150
            // gives controlWidth -36 and wpControlWidth 0.
            if (_isVertical.Value)
            {
                controlWidth = warpPanelWidth - 1;
                wpControlWidth = controlWidth - 16;
                RandomIcebergStrategyViewModel.ControlWidth = controlWidth;
            }
            else
            {
                controlWidth = warpPanelWidth - 100;
                wpControlWidth = System.Math.Max(controlWidth - 16, 0);
                RandomIcebergStrategyViewModel.ControlWidth = wpControlWidth;
            }

            RandomIcebergStrategyViewModel.WarpPanelWidth = warpPanelWidth;
            tbRatio.Width = tbTimeInterval.Width = wpControlWidth;
            tradingInstructionsBox.Width = wpControlWidth;
            // Here the ratio group's margin is adjusted, while the two layout style methods set
            // the time-interval group's margin.
            wpRandomIcebergRatio.Margin = new Thickness(0, 4, 6, 4);
        }

        // 下单条件改变事件
        private void OrderConditionSelectControl_TransactionTypeChanged(TransactionType transactionType)
        {
            SetRandomIcebergControlStatus(transactionType);
            RandomIcebergStrategyViewModel.TransactionType = transactionType;
            // Reports the change with event number 4865 and the transaction type's enum
            // description.
            CbasCenter.SendCbas(4865, FKeyInput.Mouse, FMouseInput.Left, "算法拆单", "随机冰山", "下笔委托条件", transactionType.GetEnumDescription());
        }

        // 设置随机冰山控件显示状态 1、全部成交 2、部分成交 3、固定比例 4、随机比例和随机间隔
        private void SetRandomIcebergControlStatus(TransactionType transactionType)
        {
            // 重置/隐藏所有组件
            txtRandomIcebergCompleteTransaction.Visibility = Visibility.Collapsed; // 全部成交
            txtRandomIcebergPartialTransaction.Visibility = Visibility.Collapsed; // 部分成交
            wpRandomIcebergRatio.Visibility = Visibility.Collapsed; // 比例
            wpRandomIcebergTimeInterval.Visibility = Visibility.Collapsed; // 间隔

            // Everything is hidden first, so switching types leaves no earlier group visible. A
            // type not listed below leaves all four hidden.
            switch (transactionType)
            {
                // 1、全部成交
                case TransactionType.AllTransaction:
                    txtRandomIcebergCompleteTransaction.Visibility = Visibility.Visible;
                    break;

                // 2、部分成交
                case TransactionType.PartialTransaction:
                    txtRandomIcebergPartialTransaction.Visibility = Visibility.Visible;
                    break;

                // 3、固定比例
                case TransactionType.CustomizeRatio:
                    wpRandomIcebergRatio.Visibility = Visibility.Visible;
                    break;

                // 4、随机比例和随机间隔
                case TransactionType.RandomRatioAndTimeInterval:
                    wpRandomIcebergRatio.Visibility = Visibility.Visible;
                    wpRandomIcebergTimeInterval.Visibility = Visibility.Visible;
                    break;

                // 5、仅随机时间间隔
                case TransactionType.RandomTimeInterval:
                    wpRandomIcebergTimeInterval.Visibility = Visibility.Visible;
                    break;
            }
            //设置办成交条件
            RandomIcebergStrategyViewModel.TransactionType = transactionType;
        }

        /// <summary>
        /// 获取当前配置项
        /// </summary>
        public BaseSmartTradeConfig GetConfig()
        {
            var config = new RandomIcebergConfig
            {
                TimeInterval = RandomIcebergStrategyViewModel.TimeInterval,
                Ratio = RandomIcebergStrategyViewModel.Ratio,
                HandsUpLimit = RandomIcebergStrategyViewModel.HandsUpLimit,
                HandsDownLimit = RandomIcebergStrategyViewModel.HandsDownLimit,
                TransactionType = RandomIcebergStrategyViewModel.TransactionType
            };
            // The view model keeps the order command as an int.
            // SmartTradeControlHelper.GetOrderCommand converts it, the same conversion used when
            // the view model reports a command change.
            config.OrderCommand = SmartTradeControlHelper.GetOrderCommand(RandomIcebergStrategyViewModel.OrderCommand);
            return config;
        }

        /// <summary>
        /// 设置风格
        /// </summary>
        public void SetControlStyle(SmartControlOriSource oriSource)
        {
            // 设置控件宽度
            if (oriSource == SmartControlOriSource.DiyQuote)
            {
                // Only DiyQuote changes anything; other sources keep the current widths and
                // backgrounds. This does not set _isVertical, so a later layout style plus a size
                // change overrides these widths.
                RandomIcebergStrategyViewModel.ControlWidth = ControlWidthDiy;

                tbTimeInterval.SetBackgroundKey(BrushKeys.F2);
                tbRatio.SetBackgroundKey(BrushKeys.F2);
                tbHandUp.SetBackgroundKey(BrushKeys.F2);
                tbHandDown.SetBackgroundKey(BrushKeys.F2);
                tbTimeInterval.SetBackgroundKey(BrushKeys.F2);
                RandomIcebergStrategyViewModel.WarpPanelWidth = MouseOrderWarpPanelWidth;
            }
        }

        /// <summary>
        /// 设置竖布局样式
        /// </summary>
        public void SetVerticalStyle()
        {
            // Picking a layout enables the SizeChanged recalculation, so the fixed widths below
            // last only until the next size change.
            _isVertical = true;
            RandomIcebergStrategyViewModel.WarpPanelWidth = DiyWarpPanelWidth;
            RandomIcebergStrategyViewModel.ControlWidth = DiyControlWidth;
            tbRatio.Width = tbTimeInterval.Width = DiyOtherControlWidth;
            tradingInstructionsBox.Width = DiyOtherControlWidth;
            wpRandomIcebergTimeInterval.Margin = new Thickness(0, 4, 0, 4);
        }

        /// <summary>
        /// 设置横布局样式
        /// </summary>
        public void SetHorizontalStyle()
        {
            // Mirrors SetVerticalStyle with the horizontal constants, so
            // RefreshRandomIcebergControl later takes its horizontal branch.
            _isVertical = false;
            RandomIcebergStrategyViewModel.WarpPanelWidth = DiyWarpControlVerWidth;
            RandomIcebergStrategyViewModel.ControlWidth = DiyOtherControlVerWidth;
            tbRatio.Width = tbTimeInterval.Width = DiyOtherControlVerWidth;
            tradingInstructionsBox.Width = DiyOtherControlVerWidth;
            wpRandomIcebergTimeInterval.Margin = new Thickness(0, 4, 0, 4);
        }
        #endregion Method
    }
}
