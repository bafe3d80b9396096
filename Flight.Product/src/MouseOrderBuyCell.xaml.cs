/*
 * Cell of the mouse order grid that shows a count and turns into a "买入" label while the mouse is
 * over it. Two bool dependency properties decide whether the count is visible: it shows only when
 * MouseOrderBuyCellNumberIsShow is true and IsBuyRightNow is false. Each property's change
 * callback re-runs that check through SetIsShow. IsBuyRightNow also picks the resting background,
 * Red6 at opacity 0.2 when true and 0.01 when false, and SetBuyOrSellBackColor restores it after
 * the 0.5 hover tint. Mouse enter and leave swap the Border's Child between the two text blocks,
 * so the count block keeps its text and visibility while the label is shown.
 */
using Privotec.UI;
using Privotec.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Flight.Product
{
    /// <summary>
    /// 鼠标下单界面订单,现价买卖单元格
    /// </summary>
    public class MouseOrderBuyCell : Border
    {
        #region 字段

        /// <summary>
        /// 买入文本
        /// </summary>
        TextBlock _tbBuy = new TextBlock() { Text = "买入" };

        /// <summary>
        /// 临时文本
        /// </summary>
        TextBlock _tbNumber = new TextBlock();

        #endregion

        #region 属性

        /// <summary>
        /// 是否显示数据
        /// </summary>
        public static readonly DependencyProperty MouseOrderBuyCellNumberIsShowProperty
            = DependencyProperty.Register(nameof(MouseOrderBuyCellNumberIsShow),
                typeof(bool),
                typeof(MouseOrderBuyCell),
                new PropertyMetadata(false, MouseOrderBuyCellNumberIsShowChangedCallback));

        /// <summary>
        /// 是否显示数据
        /// </summary>
        public bool MouseOrderBuyCellNumberIsShow
        {
            get { return (bool)GetValue(MouseOrderBuyCellNumberIsShowProperty); }
            set { SetValue(MouseOrderBuyCellNumberIsShowProperty, value); }
        }

        /// <summary>
        /// 是否是买
        /// </summary>
        public static readonly DependencyProperty IsBuyRightNowProperty
            = DependencyProperty.Register(nameof(IsBuyRightNow),
                typeof(bool),
                typeof(MouseOrderBuyCell),
                new PropertyMetadata(false, IsBuyOrBuyPropertyChangedCallback));

        /// <summary>
        /// 是否是买
        /// </summary>
        public bool IsBuyRightNow
        {
            get { return (bool)GetValue(IsBuyRightNowProperty); }
            set { SetValue(IsBuyRightNowProperty, value); }
        }


        /// <summary>
        /// 评议
        /// </summary>
        public static readonly DependencyProperty MouseOrderBuyPriceProperty
            = DependencyProperty.Register(nameof(MouseOrderBuyPrice),
                typeof(string),
                typeof(MouseOrderBuyCell),
                new PropertyMetadata(""));

        /// <summary>
        /// 评议
        /// </summary>
        public string MouseOrderBuyPrice
        {
            get { return (string)GetValue(MouseOrderBuyPriceProperty); }
            set { SetValue(MouseOrderBuyPriceProperty, value); }
        }

        /// <summary>
        /// 当前数量
        /// </summary>
        public static readonly DependencyProperty MouseOrderBuyCellCurrentNumberProperty
            = DependencyProperty.Register(nameof(MouseOrderBuyCellCurrentNumber),
                typeof(int),
                typeof(MouseOrderBuyCell),
                new PropertyMetadata(0, MouseOrderBuyCellCurrentNumberCallback));

        /// <summary>
        /// 当前数量
        /// </summary>
        public int MouseOrderBuyCellCurrentNumber
        {
            // Default is 0, and dependency property callbacks run only on a change, so the count
            // text stays empty until the value first differs from 0.
            get { return (int)GetValue(MouseOrderBuyCellCurrentNumberProperty); }
            set { SetValue(MouseOrderBuyCellCurrentNumberProperty, value); }
        }

        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public MouseOrderBuyCell()
        {
            // The cell starts with the count block as its child, hidden until both show conditions
            // hold.
            this.Child = _tbNumber;
            _tbNumber.Visibility = Visibility.Hidden;
            this.Cursor = Cursors.SizeAll;
            // Hover handling is wired once here; the handlers swap the child and the background,
            // not the count's visibility.
            this.MouseEnter += MouseOrderBuyOrBuyCell_MouseEnter;
            this.MouseLeave += MouseOrderBuyOrBuyCell_MouseLeave;
            _tbNumber.VerticalAlignment = VerticalAlignment.Center;
            _tbNumber.SetForegroundKey(BrushKeys.C2);
            _tbNumber.HorizontalAlignment = HorizontalAlignment.Center;
            _tbBuy.VerticalAlignment = VerticalAlignment.Center;
            _tbBuy.HorizontalAlignment = HorizontalAlignment.Center;
            _tbBuy.SetForegroundKey(BrushKeys.C2);
            // Resting background for the not-buy state: Red6 at opacity 0.01, nearly invisible. It
            // is the same key SetBuyOrSellBackColor applies when IsBuyRightNow is false, so
            // leaving the cell restores exactly this look.
            string brushKey = Theme.SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.Red6, 0.01);
            this.SetBackgroundKey(brushKey);
        }

        /// <summary>
        /// 是否显示数据依赖的回调函数
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        public static void MouseOrderBuyCellNumberIsShowChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only acts when the changed object is this cell type; anything else is ignored.
            if (d is MouseOrderBuyCell cell)
            {
                cell.SetIsShow();
            }
        }

        /// <summary>
        /// 当前买多还是买空
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        public static void IsBuyOrBuyPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MouseOrderBuyCell cell)
            {
                // Background first, then SetIsShow settles the final visibility from both flags,
                // so the count's state always matches the current pair of values.
                cell.SetBuyOrSellBackColor();
                cell.SetIsShow();
            }
        }

        /// <summary>
        /// 买入订单依赖的回调函数
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        public static void MouseOrderBuyCellCurrentNumberCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Goes through the static overload, which type-checks the object before writing the
            // text.
            SetNumber(d);
        }

        /// <summary>
        /// 是否是现价买入
        /// </summary>
        public void SetIsShow()
        {
            // Example: show true with IsBuyRightNow false gives Visible; show true with
            // IsBuyRightNow true gives Hidden; show false gives Hidden whatever IsBuyRightNow is.
            if (MouseOrderBuyCellNumberIsShow && !IsBuyRightNow)
            {
                _tbNumber.Visibility = Visibility.Visible;
            }
            else
            {
                // Hidden rather than Collapsed, so the text block keeps its layout size while
                // invisible.
                _tbNumber.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// 设置数量
        /// </summary>
        /// <param name="dependencyObject"></param>
        private static void SetNumber(DependencyObject dependencyObject)
        {
            if (dependencyObject is MouseOrderBuyCell cell)
                cell.SetNumber();
        }

        /// <summary>
        /// 设置数量
        /// </summary>
        private void SetNumber()
        {
            // Plain int formatting, for example 12 becomes "12" and a negative value keeps its
            // minus sign.
            _tbNumber.Text = MouseOrderBuyCellCurrentNumber.ToString();
        }

        /// <summary>
        /// 鼠标离开
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MouseOrderBuyOrBuyCell_MouseLeave(object sender, MouseEventArgs e)
        {
            // Reapplies the resting background for the current IsBuyRightNow value rather than a
            // fixed brush, undoing the 0.5 hover tint.
            SetBuyOrSellBackColor();
            // Puts the count back; its text and visibility were left untouched while the label was
            // shown.
            this.Child = _tbNumber;
        }

        /// <summary>
        /// 鼠标进入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MouseOrderBuyOrBuyCell_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hover tint: Red6 at opacity 0.5, stronger than both resting values, 0.2 and 0.01.
            string brushKey = Theme.SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.Red6, 0.5);
            this.SetBackgroundKey(brushKey);
            this.Child = _tbBuy;
        }

        /// <summary>
        /// 设置背景颜色
        /// </summary>
        public void SetBuyOrSellBackColor()
        {
            // Changing IsBuyRightNow to true hides the number here. Changing it back to false does
            // not make the number visible again here; the property callback then calls SetIsShow.
            if (IsBuyRightNow)
            {
                _tbNumber.Visibility = Visibility.Hidden;
                // Buy-state tint at opacity 0.2; the early return means the 0.01 brush below is
                // used only when IsBuyRightNow is false.
                string buyBrushKey = Theme.SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.Red6, 0.2);
                this.SetBackgroundKey(buyBrushKey);
                return;
            }
            string brushKey = Theme.SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.Red6, 0.01);
            this.SetBackgroundKey(brushKey);
        }
    }
}
