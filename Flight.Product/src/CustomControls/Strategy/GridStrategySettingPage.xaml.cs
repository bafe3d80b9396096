/*
 * Builds the grid strategy settings panel. Four check boxes and an order-type combo box are handed
 * to SettingHelpers with their setting keys, and change handlers are attached afterwards. Each
 * handler sends a usage event through CbasCenter with its own id and a text describing the new
 * state. The two line check boxes also fire a fresh position or resting-order change notification
 * on both check and uncheck.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Flight.Base;
using Flight.Sdk;
using Flight.Sdk.Business;

namespace Flight.Product.CustomControls.Strategy
{
    /// <summary>
    /// GridStrategySettingPage.xaml 的交互逻辑
    /// </summary>
    public partial class GridStrategySettingPage : StackPanel
    {
        public GridStrategySettingPage()
        {
            // Must run before LoadData, which reads the named controls this call creates.
            InitializeComponent();

            LoadData();
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        private void LoadData()
        {
            SettingHelpers.CreateSettingCheckBox(ckbConfirm, "Strategy-Grid-StopConfirm");
            SettingHelpers.CreateSettingCheckBox(ckbAutoClose, "Strategy-Grid-AutoClosePosition");

            SettingHelpers.CreateSettingCheckBox(ckbShowOrderLine, "Strategy-Grid-OrderLine");
            SettingHelpers.CreateSettingCheckBox(ckbShowPosLine, "Strategy-Grid-PosLine");

            // These are the close order type choices in display order, and the selected string
            // itself is what the usage event reports.
            var ls = new List<string>() {"对手价", "最新价", "市价"};
            // The helper's return value replaces the field, so the SelectionChanged handler below
            // is attached to that returned instance; keep the subscription after this line.
            cmbOrderType = SettingHelpers.CreateSettingComboBox(cmbOrderType, ls, "Strategy-Grid-CloseOrderType", "");

            // Handlers are attached only after every helper call, so whatever state the helpers
            // set up front raises no usage events.
            ckbConfirm.Checked += CkbConfirm_CheckChanged;
            ckbConfirm.Unchecked += CkbConfirm_CheckChanged;

            ckbAutoClose.Checked += CkbAutoClose_CheckChanged;
            ckbAutoClose.Unchecked += CkbAutoClose_CheckChanged;

            cmbOrderType.SelectionChanged += CmbOrderType_SelectionChanged;

            ckbShowOrderLine.Checked +=CkbShowOrderLine_Checked;
            ckbShowOrderLine.Unchecked += CkbShowOrderLine_Unchecked;

            ckbShowPosLine.Checked += CkbShowPosLine_Checked;
            ckbShowPosLine.Unchecked += CkbShowPosLine_Unchecked;
        }

        #region 埋点

        private void CmbOrderType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var text = cmbOrderType.SelectedItem.ToString();
            CbasCenter.SendCbas(263, FKeyInput.CustomControl, FMouseInput.LeftClick, "自定义", "策略", "网格策略",
                "设置", text);
        }

        private void CkbAutoClose_CheckChanged(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so an indeterminate state counts as unchecked: checked
            // gives 自动平仓, anything else gives 不自动平仓.
            var text = (ckbAutoClose.IsChecked == true ? "" : "不") + "自动平仓";
            CbasCenter.SendCbas(262, FKeyInput.CustomControl, FMouseInput.LeftClick, "自定义", "策略", "网格策略",
                "设置", text);
        }

        private void CkbConfirm_CheckChanged(object sender, RoutedEventArgs e)
        {
            var text = (ckbConfirm.IsChecked == true ? "勾选" : "取消") + "操作确认";
            CbasCenter.SendCbas(261, FKeyInput.CustomControl, FMouseInput.LeftClick, "自定义", "策略", "网格策略",
                "设置", text);
        }

        /// <summary>
        /// Checking refreshes the position line and sends event 264, while the matching Unchecked
        /// handler only refreshes, so turning the line off is not reported.
        /// </summary>
        private void CkbShowPosLine_Checked(object sender, RoutedEventArgs e)
        {
            UpdatePositionLine();
            CbasCenter.SendCbas(264, FKeyInput.CustomControl, FMouseInput.LeftClick, "自定义", "策略", "网格策略", "设置"
                , "显示成本价线");
        }

        private void CkbShowOrderLine_Checked(object sender, RoutedEventArgs e)
        {
            UpdateOrderLine();
            CbasCenter.SendCbas(265, FKeyInput.CustomControl, FMouseInput.LeftClick, "自定义", "策略", "网格策略",
                "设置", "显示委托价线");
        }

        private void CkbShowPosLine_Unchecked(object sender, RoutedEventArgs e)
        {
            UpdatePositionLine();
        }

        private void CkbShowOrderLine_Unchecked(object sender, RoutedEventArgs e)
        {
            UpdateOrderLine();
        }
        #endregion

        /// <summary>
        /// 更新持仓线
        /// </summary>
        private void UpdatePositionLine()
        {
            // A new sender is built for each refresh with UpdateTradeToolBar off, then it
            // announces that all positions changed.
            new PrivotecClientPosSender { UpdateTradeToolBar = false }.AllPositionChanged();
        }

        /// <summary>
        /// 更新委托线
        /// </summary>
        private void UpdateOrderLine()
        {
            new PrivotecClientOrderSender { UpdateTradeToolBar = false }.AllRestingOrderChanged();
        }
    }
}
