/*
 * A confirmation dialog for editing a stop-loss or take-profit order. It builds on the shared
 * stop-order dialog and adds a title, an optional line asking whether to convert between the two
 * stop types, and a "don't show again" option. The constructor must set the conversion flag before
 * building the view, because the view reads it. It then subscribes to quotes. Confirming runs the
 * base input checks and stores the checkbox choice in the trade settings before closing with a
 * true dialog result.
 */
using Flight.Base;
using Privotec.BusinessModule;
using Privotec.Interface.Rpc;
using Privotec.UI;
using System.Windows.Controls;
using Privotec.CompositeControl;
using Privotec.UI.Controls;
using Jalsavan.Sdk;

namespace Flight.Product
{
    /// <summary>
    /// 确认修改止盈止损单窗口
    /// </summary>
    public class ConfirmEditStopWin : ConfirmStopBaseWin
    {
        /// <summary>
        /// When true, the dialog offers a type conversion. The passed-in order then already carries
        /// the target type, and the live order carries the opposite one.
        /// </summary>
        private bool _isChangeStopType;
        public ConfirmEditStopWin(StopOrderInfo stopOrderInfo, bool isChangeStopType, BrokerAccount account, PositionInfo position) : base(stopOrderInfo, account, position)
        {
            // This must come before InitView, because the overridden InitView reads the flag to
            // choose the title and the conversion line.
            this._isChangeStopType = isChangeStopType;
            this.Width = 390;
            // This dispatches to the override below, which builds the base layout first and then
            // reads the checkbox and button that the base creates.
            this.InitView(account);
            // This subscribes to quotes for the symbol. The validation rules and CheckData need
            // the latest price to compare trigger prices against.
            this.LoadData();
        }

        private void BtnConfirm_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!this.CheckData())
            {
                return;
            }

            // The setting is stored as the inverse of the checkbox. For example, ticking "不再提示"
            // saves ShowMotifyStopWin as false for this product class. It is written only when the
            // checks pass.
            AppService.ConfigAccessor.SetTradeSettingProperty(s => s.ShowMotifyStopWin, !this.checkBox.IsChecked, this.code.ProductClass);
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// This builds the base layout first and then adds the edit-specific parts. The title comes
        /// from the live order with the same StopID in the account's valid orders, or from the
        /// passed-in copy when that order is gone. The passed-in copy's type may be the one being switched to.
        /// </summary>
        protected override void InitView(BrokerAccount account)
        {
            base.InitView(account);
            // The live order's own type is the current one, so it is preferred for the title over
            // the possibly switched copy.
            StopOrderInfo order = AppService.GetService<IStopOrderOpService>().GetValidOrder(account).Find(x => x.StopID == _stopOrderInfo.StopID);
            StopType titleType = order != null ? order.StopType
                : (_isChangeStopType ? (_stopOrderInfo.StopType == StopType.TakeProfit ? StopType.StopLoss : StopType.TakeProfit) : _stopOrderInfo.StopType);
            this.tbTitle.Text = titleType == StopType.StopLoss ? "修改止损单" : "修改止盈单";
            this.Title = this.tbTitle.Text;

            // The conversion prompt reads "确定将 {newType}单 转换为 {old}单？". Here old is the type held
            // by the passed-in copy, and newType is its opposite. Take-profit text is drawn in
            // Red5 and stop-loss text in Green5.
            if (_isChangeStopType)
            {
                var old = _stopOrderInfo.StopType;
                var newType = old == StopType.TakeProfit ? StopType.StopLoss : StopType.TakeProfit;

                var dockPanel = new StackPanel()
                {
                    Orientation = System.Windows.Controls.Orientation.Horizontal,
                    Margin = new System.Windows.Thickness(20, 0, 20, 0),
                };
                TextBlock tb1 = new TextBlock
                {
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                    Text = $"确定将",
                }.SetForegroundKey(BrushKeys.C1);
                TextBlock tb2 = new TextBlock
                {
                    Margin = new System.Windows.Thickness(5, 0, 5, 0),
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                    Text = $"{newType.GetEnumDescription()}单",
                }.SetForegroundKey(newType == StopType.TakeProfit ? BrushKeys.Red5 : BrushKeys.Green5);

                TextBlock tb3 = new TextBlock
                {
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                    Text = $"转换为",
                }.SetForegroundKey(BrushKeys.C1);

                TextBlock tb4 = new TextBlock
                {
                    Margin = new System.Windows.Thickness(5, 0, 5, 0),
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                    Text = $"{old.GetEnumDescription()}单",
                }.SetForegroundKey(old == StopType.TakeProfit ? BrushKeys.Red5 : BrushKeys.Green5);

                TextBlock tb5 = new TextBlock
                {
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                    Text = $"？",
                }.SetForegroundKey(BrushKeys.C1);
                dockPanel.Children.Add(tb1);
                dockPanel.Children.Add(tb2);
                dockPanel.Children.Add(tb3);
                dockPanel.Children.Add(tb4);
                dockPanel.Children.Add(tb5);
                // This goes into column 0, row 0 of the content grid, the same cell as the base's
                // dockPanel1.
                this.gridContent.AddChild(dockPanel, 0, 0);
            }
            checkBox.Content = "不再提示";
            // The checkbox starts as the inverse of the stored setting, mirroring how the confirm
            // handler writes it back.
            checkBox.IsChecked = !AppService.ConfigAccessor.GetTradeSettingProperty(s => s.ShowMotifyStopWin, code.ProductClass);
            // The confirm handler is attached here rather than in the base, so each derived dialog
            // decides what confirming does.
            this.btnConfirm.Click += this.BtnConfirm_Click;
            this.Content = this.dock;
        }
    }
}
