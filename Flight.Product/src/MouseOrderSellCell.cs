/*
 * A ladder cell that swaps its content on hover: normally the volume text, and the sell caption
 * while the pointer is over it. Two bool properties decide the volume's visibility and the tint.
 * Each change recomputes both from the current values of both properties, so the order in which
 * they are set does not matter. The price property has no change callback, and nothing in the cell
 * reads it.
 */
using Privotec.UI;
using Privotec.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Flight.Product
{
    /// <summary>
    /// 鼠标下单界面订单,现价卖出单元格: the sell side of MouseOrderBuyCell. It shows the book
    /// volume at its price (hidden while a sell there would trade at once, which tints the cell)
    /// and "卖出" under the pointer.
    /// </summary>
    public class MouseOrderSellCell : Border
    {
        private readonly TextBlock _tbSell = new TextBlock { Text = "卖出", VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center };
        /// <summary>
        /// Starts Hidden to match the false default of the show flag. Hidden, unlike Collapsed,
        /// keeps the text's space, so the cell does not resize as the volume appears or goes.
        /// </summary>
        private readonly TextBlock _tbNumber = new TextBlock { VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center, Visibility = Visibility.Hidden };

        public static readonly DependencyProperty MouseOrderSellCellNumberIsShowProperty = DependencyProperty.Register(nameof(MouseOrderSellCellNumberIsShow),
            typeof(bool), typeof(MouseOrderSellCell), new PropertyMetadata(false, (d, e) => ((MouseOrderSellCell)d).SetIsShow()));

        /// <summary>
        /// SetSellBackColor runs before SetIsShow, so the tint changes first and SetIsShow settles
        /// visibility last. For example, going from true to false makes the number visible again if
        /// the show flag is true.
        /// </summary>
        public static readonly DependencyProperty IsSellRightNowProperty = DependencyProperty.Register(nameof(IsSellRightNow),
            typeof(bool), typeof(MouseOrderSellCell), new PropertyMetadata(false, (d, e) => { ((MouseOrderSellCell)d).SetSellBackColor(); ((MouseOrderSellCell)d).SetIsShow(); }));

        public static readonly DependencyProperty MouseOrderSellPriceProperty = DependencyProperty.Register(nameof(MouseOrderSellPrice),
            typeof(string), typeof(MouseOrderSellCell), new PropertyMetadata(string.Empty));

        /// <summary>
        /// The volume text follows this value alone. A callback does not run for the default 0, so
        /// the text stays empty until a value other than 0 is set.
        /// </summary>
        public static readonly DependencyProperty MouseOrderSellCellCurrentNumberProperty = DependencyProperty.Register(nameof(MouseOrderSellCellCurrentNumber),
            typeof(int), typeof(MouseOrderSellCell), new PropertyMetadata(0, (d, e) => ((MouseOrderSellCell)d)._tbNumber.Text = e.NewValue.ToString()));

        public bool MouseOrderSellCellNumberIsShow
        {
            get => (bool)GetValue(MouseOrderSellCellNumberIsShowProperty);
            set => SetValue(MouseOrderSellCellNumberIsShowProperty, value);
        }

        public bool IsSellRightNow
        {
            get => (bool)GetValue(IsSellRightNowProperty);
            set => SetValue(IsSellRightNowProperty, value);
        }

        public string MouseOrderSellPrice
        {
            get => (string)GetValue(MouseOrderSellPriceProperty);
            set => SetValue(MouseOrderSellPriceProperty, value);
        }

        public int MouseOrderSellCellCurrentNumber
        {
            get => (int)GetValue(MouseOrderSellCellCurrentNumberProperty);
            set => SetValue(MouseOrderSellCellCurrentNumberProperty, value);
        }

        public MouseOrderSellCell()
        {
            Child = _tbNumber;
            Cursor = Cursors.SizeAll;
            _tbNumber.SetForegroundKey(BrushKeys.C2);
            _tbSell.SetForegroundKey(BrushKeys.C2);
            // A 0.01-opacity brush rather than no brush keeps the whole cell hit-testable, so
            // MouseEnter fires anywhere over it while it still looks empty.
            this.SetBackgroundKey(Theme.SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.Green6, 0.01));
            // Hover shows the sell caption in place of the volume whatever the show flags are.
            MouseEnter += (sender, e) =>
            {
                this.SetBackgroundKey(Theme.SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.Green6, 0.5));
                Child = _tbSell;
            };
            // Leaving restores the tint from IsSellRightNow (0.2 or 0.01) rather than a fixed
            // value. It puts the volume back with the visibility SetIsShow last gave it.
            MouseLeave += (sender, e) =>
            {
                SetSellBackColor();
                Child = _tbNumber;
            };
        }

        public void SetIsShow()
        {
            // Only showing on and an immediate sell off gives Visible; the other three
            // combinations give Hidden.
            _tbNumber.Visibility = MouseOrderSellCellNumberIsShow && !IsSellRightNow ? Visibility.Visible : Visibility.Hidden;
        }

        public void SetSellBackColor()
        {
            if (IsSellRightNow)
            {
                _tbNumber.Visibility = Visibility.Hidden;
            }
            this.SetBackgroundKey(Theme.SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.Green6, IsSellRightNow ? 0.2 : 0.01));
        }
    }
}
