/*
 * Cell of the mouse order grid for the latest deal value, showing one integer right-aligned in a
 * DockPanel with a 10-unit right margin. DealNumber sets the text, DealNumberBrushKey sets the
 * foreground brush key, and MouseOrderLastDealCellIsShow toggles visibility, each through its own
 * change callback. Callbacks run only when a value changes, so the constructor applies the hidden
 * default itself.
 */
using Privotec.UI;
using Privotec.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Flight.Product
{
    /// <summary>
    /// 鼠标下单界面最新交易价格
    /// </summary>
    public class MouseOrderLastDealCell : DockPanel
    {
        #region 字段

        /// <summary>
        /// 最新成交价
        /// </summary>
        private TextBlock _tbLastDeal;

        #endregion

        #region 属性

        /// <summary>
        /// 是否显示最新交易价格
        /// </summary>
        public static readonly DependencyProperty MouseOrderLastDealCellIsShowProperty
            = DependencyProperty.Register(nameof(MouseOrderLastDealCellIsShow),
                typeof(bool),
                typeof(MouseOrderLastDealCell),
                new PropertyMetadata(false, MouseOrderLastDealCellChangedCallback));

        /// <summary>
        /// 是否显示最新交易价格
        /// </summary>
        public bool MouseOrderLastDealCellIsShow
        {
            get { return (bool)GetValue(MouseOrderLastDealCellIsShowProperty); }
            set { SetValue(MouseOrderLastDealCellIsShowProperty, value); }
        }

        /// <summary>
        /// 最新交易价格
        /// </summary>
        public static readonly DependencyProperty DealNumberProperty
            = DependencyProperty.Register(nameof(DealNumber),
                typeof(int),
                typeof(MouseOrderLastDealCell),
                new PropertyMetadata(0, DealNumberChangeCallback));

        /// <summary>
        /// 最新交易价格
        /// </summary>
        public int DealNumber
        {
            // Default 0 is never written to the text, because the change callback runs only when
            // the value differs from it.
            get { return (int)GetValue(DealNumberProperty); }
            set { SetValue(DealNumberProperty, value); }
        }

        /// <summary>
        /// 背景画刷名称
        /// </summary>
        public static readonly DependencyProperty DealNumberBrushKeyProperty
            = DependencyProperty.Register(nameof(DealNumberBrushKey),
                typeof(string),
                typeof(MouseOrderLastDealCell),
                new PropertyMetadata(BrushKeys.DataUnchanged, DealNumberBrushKeyChangeCallback));

        /// <summary>
        /// 背景画刷名称
        /// </summary>
        public string DealNumberBrushKey
        {
            get { return (string)GetValue(DealNumberBrushKeyProperty); }
            set { SetValue(DealNumberBrushKeyProperty, value); }
        }

        #endregion

        /// <summary>
        /// 背景颜色依赖的回调函数
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        public static void DealNumberBrushKeyChangeCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as MouseOrderLastDealCell).SetLastDealColor();
        }

        /// <summary>
        /// 数量依赖的回调函数
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        public static void DealNumberChangeCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as MouseOrderLastDealCell).SetLastDeal();
        }

        /// <summary>
        /// 是否显示的回调什么
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        public static void MouseOrderLastDealCellChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only acts when the changed object is this cell type; anything else is ignored.
            if (d is MouseOrderLastDealCell cell)
            {
                cell.SetIsShow();
            }
        }

        /// <summary>
        /// 是否显示
        /// </summary>
        public void SetIsShow()
        {
            // true shows the value; false uses Hidden rather than Collapsed, so the text keeps its
            // layout width and the row does not shift when toggled.
            if (MouseOrderLastDealCellIsShow)
            {
                _tbLastDeal.Visibility = Visibility.Visible;
            }
            else
            {
                _tbLastDeal.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public MouseOrderLastDealCell()
        {
            // Right alignment with a 10-unit right margin lines the values up a fixed distance
            // from the cell's right edge.
            _tbLastDeal = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 10, 0),
            };
            // Docked to the right, so the value sits against the cell's right side.
            this.AddChild(_tbLastDeal, Dock.Right);
            // MouseOrderLastDealCellIsShow defaults to false and its callback does not run for the
            // default, so this call hides the empty text from the start.
            SetIsShow();
        }

        /// <summary>
        /// 设置数量
        /// </summary>
        public void SetLastDeal()
        {
            // Plain int formatting, for example 3521 becomes "3521".
            _tbLastDeal.Text = DealNumber.ToString();
        }

        /// <summary>
        /// 设置颜色
        /// </summary>
        public void SetLastDealColor()
        {
            // A null or empty key leaves the current foreground as it was instead of clearing it.
            if (!string.IsNullOrEmpty(DealNumberBrushKey))
            {
                _tbLastDeal.SetForegroundKey(DealNumberBrushKey);
            }
        }
    }
}
