/*
 * A row of order-action buttons that turns each click into a MouseOrderType event and lets its
 * owner enable or disable each button by the same type. Button_Click picks the type by matching
 * the clicked button's caption text, while SetButtonIsEnable picks the button by its named field,
 * so the caption strings and the names in the markup must both stay in step with these cases.
 */
using System;
using System.Windows.Controls;
using Privotec.Interface;

namespace Flight.Product
{
    /// <summary>
    /// 鼠标报价 平仓控件
    /// </summary>
    public partial class MouseOrderButtonControl : Border
    {
        /// <summary>
        /// Raised once for each recognised click, carrying the chosen action; with no subscriber a
        /// click does nothing.
        /// </summary>
        public event Action<MouseOrderType> ExecuteMouseOrder;

        public MouseOrderButtonControl()
        {
            this.InitializeComponent();
        }

        //按钮按下
        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (sender is Button button)
            {
                // Matching is by the displayed caption, so a caption that is renamed without
                // updating its case raises no event at all.
                switch (button.Content.ToString())
                {
                    case "平净持仓":
                        this.ExecuteMouseOrder?.Invoke(MouseOrderType.ClosePosition); break;

                    case "全平":
                        this.ExecuteMouseOrder?.Invoke(MouseOrderType.CloseAllPosition); break;

                    case "全撤":
                        this.ExecuteMouseOrder?.Invoke(MouseOrderType.CancelAllOrders); break;

                    case "反手":
                        this.ExecuteMouseOrder?.Invoke(MouseOrderType.BackHand); break;

                    case "锁仓":
                        this.ExecuteMouseOrder?.Invoke(MouseOrderType.LockPosition); break;
                }
            }
        }

        //设置按钮是否可用
        public void SetButtonIsEnable(bool isEnable, MouseOrderType mouseOrderType)
        {
            // A type with no case here leaves every button as it was.
            switch (mouseOrderType)
            {
                case MouseOrderType.ClosePosition:
                    this.btnCloseNetPosition.IsEnabled = isEnable;
                    break;
                case MouseOrderType.CloseAllPosition:
                    this.btnCloseAllPosition.IsEnabled = isEnable;
                    break;
                case MouseOrderType.CancelAllOrders:
                    this.btnCancelAllOrders.IsEnabled = isEnable;
                    break;
                case MouseOrderType.BackHand:
                    this.btnBackHand.IsEnabled = isEnable;
                    break;
                case MouseOrderType.LockPosition:
                    this.btnLockPosition.IsEnabled = isEnable;
                    break;
            }
        }
    }
}
