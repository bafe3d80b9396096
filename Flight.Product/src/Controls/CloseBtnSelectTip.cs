/*
 * Builds a small control with two side-by-side buttons drawn over a 96x36 border drawing, and
 * turns their clicks into a CloseClick event that carries the position side to close. The first
 * button reports PosSide.Long and the second reports PosSide.Short.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Flight.Base;
using Privotec.UI.Controls;

namespace Flight.Product.Controls
{
    public class CloseBtnSelectTip : UserControl
    {
        /// <summary>
        /// Raised with the side the user picked; when nothing is subscribed, a click does nothing.
        /// </summary>
        public event Action<PosSide> CloseClick;

        public CloseBtnSelectTip()
        {
            var grid = new Grid();
            var border = new PrivotecIconConst("DrawingGroup.TradingLayoutBorder")
            {
                Width = 96,
                Height = 36,
                Stretch = System.Windows.Media.Stretch.Fill
            };
            var stackpanel = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, Margin = new Thickness(0, 3, 0, 0), VerticalAlignment = System.Windows.VerticalAlignment.Center };
            var btnCloseLong = new Button { Width = 45, Height = 28, Content = "平多", Margin = new Thickness(2, 3, 2, 2) };
            var btnCloseShort = new Button { Width = 45, Height = 28, Content = "平空", Margin = new Thickness(0, 3, 2, 2) };

            stackpanel.Children.Add(btnCloseLong);
            stackpanel.Children.Add(btnCloseShort);
            // The border is added before the button row, so the grid draws it behind the buttons.
            grid.Children.Add(border);
            grid.Children.Add(stackpanel);
            Content = grid;

            btnCloseLong.Click += BtnCloseLong_Click;
            btnCloseShort.Click += BtnCloseShort_Click;
        }

        private void BtnCloseShort_Click(object sender, RoutedEventArgs e)
        {
            this.CloseClick?.Invoke(PosSide.Short);
        }

        private void BtnCloseLong_Click(object sender, RoutedEventArgs e)
        {
            this.CloseClick?.Invoke(PosSide.Long);
        }
    }
}
