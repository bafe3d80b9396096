/*
 * A confirmation tip that shows a question with the value and two buttons. It reports the answer
 * through ModifyConfirmed: true for the modify button, false for cancel. It also answers false by
 * itself whenever the parent control is resized or hidden, so a pending confirmation ends when the
 * layout changes. The parent is used only to subscribe to those two events.
 */
using Privotec.UI;
using Privotec.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Flight.Product.Controls
{
    public class PriceModifyConfirmTip : UserControl
    {
        TextBlock _text;
        public PriceModifyConfirmTip(Control parent, string price = "")
        {
            Grid mainLayout = new Grid();
            PrivotecIconConst backround = new PrivotecIconConst("DrawingGroup.TradingLayoutBorder")
            {
                Stretch = Stretch.Fill,
                SizePattern = IconSizePattern.S12
            };

            StackPanel panel = new StackPanel() { Margin = new Thickness(0, 10, 0, 0), VerticalAlignment = VerticalAlignment.Center };

            _text = new TextBlock()
            {
                Margin = new Thickness(5, 3, 5, 5),
                Text = $"确定将数值修改为 {price} 吗？",
            };
            // Right-to-left flow places the first-added cancel button on the right, with modify to
            // its left.
            StackPanel btns = new StackPanel()
            {
                Margin = new Thickness(5, 0, 5,5),
                Orientation = Orientation.Horizontal,
                FlowDirection = FlowDirection.RightToLeft
            };
            DialogButton btnCancel = new DialogButton() { MinWidth = 0, Width = 57, Height = 23, Content = "取消", FontSize = 12, Margin = new Thickness(1, 0, 1, 0) };
            btnCancel.Click += BtnCancel_Click;
            OkButton btnOK = new OkButton() { MinWidth = 0, Width = 57, Height = 23, Content = "修改", FontSize = 12, Margin = new Thickness(1, 0, 1, 0) };
            btnOK.Click += BtnOK_Click;
            btns.Children.Add(btnCancel);
            btns.Children.Add(btnOK);
            panel.Children.Add(_text);
            panel.Children.Add(btns);
            mainLayout.Children.Add(backround);
            mainLayout.Children.Add(panel);
            Content = mainLayout;

            parent.SizeChanged += Parent_SizeChanged;
            parent.IsVisibleChanged += Parent_IsVisibleChanged;
        }

        private void Parent_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only hiding cancels. The parent becoming visible again does nothing.
            if (!(bool)e.NewValue)
            {
                BtnCancel_Click(null,null);
            }
        }

        private void Parent_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Any size change, however small, is treated as a cancel.
            BtnCancel_Click(null, null);
        }

        /// <summary>
        /// Replaces the whole question text. The constructor's price argument only sets the first
        /// text.
        /// </summary>
        public void SetPrice(string price)
        {
            _text.Text = $"确定将数值修改为{price}吗？";
        }

        public event Action<bool> ModifyConfirmed;
        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            ModifyConfirmed?.Invoke(true);
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            ModifyConfirmed?.Invoke(false);
        }
    }
}
