/*
 * Cell of the mouse order grid for pending orders. It shows two counts separated by a short
 * coloured bar over a dashed selection outline. The counts come from string dependency properties
 * bound into the text blocks. MouseOrderHangCellIsShow and MouseOrderHangCellIsBuyOrSell drive
 * visibility and the rise or fall colour through change callbacks, and the constructor also runs
 * those updates once. Callers drive selection and press through SetSelectedRect and IsPress, which
 * share the _isDrag and _isPressed flags: a held press keeps its highlight when selection is
 * cleared, and releasing the press resets the background and the outline.
 */
using Privotec.UI;
using Privotec.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Flight.Product
{
    /// <summary>
    /// 鼠标下单界面挂单格子
    /// </summary>
    public class MouseOrderHangCell : Grid
    {
        /// <summary>
        /// 格子的背景画pen
        /// </summary>
        private readonly string _opacityBrush;

        /// <summary>
        /// 格子的边框模型
        /// </summary>
        private Rectangle _rectangle;

        /// <summary>
        /// 挂单数量文本
        /// </summary>
        private TextBlock _textUnsettled;

        /// <summary>
        /// 分隔线
        /// </summary>
        private Border _border;

        /// <summary>
        /// 订单数量文本
        /// </summary>
        private TextBlock _textOrderNumber;

        /// <summary>
        /// 文本容器
        /// </summary>
        private StackPanel _stackPanel;

        /// <summary>
        /// 是否显示挂单
        /// </summary>
        public static readonly DependencyProperty MouseOrderHangCellIsShowProperty
            = DependencyProperty.Register(nameof(MouseOrderHangCellIsShow),
                typeof(bool),
                typeof(MouseOrderHangCell),
                new PropertyMetadata(false, MouseOrderHangCellIsShowChangedCallback));

        /// <summary>
        /// 挂单的pro
        /// </summary>
        public static readonly DependencyProperty MouseOrderUnsettledNumberProperty
            = DependencyProperty.Register(nameof(MouseOrderUnsettledNumber),
                typeof(string),
                typeof(MouseOrderHangCell),
                new PropertyMetadata(""));

        /// <summary>
        /// 挂单的pro
        /// </summary>
        public static readonly DependencyProperty MouseOrderNumberProperty
            = DependencyProperty.Register(nameof(MouseOrderNumber),
                typeof(string),
                typeof(MouseOrderHangCell),
                new PropertyMetadata(""));

        /// <summary>
        /// 是否是挂买
        /// </summary>
        public static readonly DependencyProperty MouseOrderHangCellIsBuyOrSellProperty
            = DependencyProperty.Register(nameof(MouseOrderHangCellIsBuyOrSell),
                typeof(bool),
                typeof(MouseOrderHangCell),
                new PropertyMetadata(true, MouseOrderHangCellIsBuyOrSellChangedCallback));

        /// <summary>
        /// 挂单的价格
        /// </summary>
        public static readonly DependencyProperty MouseOrderHangPriceProperty
            = DependencyProperty.Register(nameof(MouseOrderHangPrice),
                typeof(string),
                typeof(MouseOrderHangCell),
                new PropertyMetadata(""));

        /// <summary>
        /// 是否显示挂单数量
        /// </summary>
        public bool MouseOrderHangCellIsShow
        {
            get { return (bool)GetValue(MouseOrderHangCellIsShowProperty); }
            set { SetValue(MouseOrderHangCellIsShowProperty, value); }
        }

        /// <summary>
        /// 挂单的数量
        /// </summary>
        public string MouseOrderUnsettledNumber
        {
            get { return (string)GetValue(MouseOrderUnsettledNumberProperty); }
            set { SetValue(MouseOrderUnsettledNumberProperty, value); }
        }

        /// <summary>
        /// 挂单的数量
        /// </summary>
        public string MouseOrderNumber
        {
            get { return (string)GetValue(MouseOrderNumberProperty); }
            set { SetValue(MouseOrderNumberProperty, value); }
        }

        /// <summary>
        /// 挂单的背景
        /// </summary>
        public bool MouseOrderHangCellIsBuyOrSell
        {
            get { return (bool)GetValue(MouseOrderHangCellIsBuyOrSellProperty); }
            set { SetValue(MouseOrderHangCellIsBuyOrSellProperty, value); }
        }

        /// <summary>
        /// 挂单的背景依赖性属性的回调函数
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        public static void MouseOrderHangCellIsBuyOrSellChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MouseOrderHangCell cell)
            {
                cell.SetRiseOrFall();
            }
        }

        /// <summary>
        /// 是否展示挂单依赖性属性的回调函数
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        public static void MouseOrderHangCellIsShowChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MouseOrderHangCell cell)
            {
                cell.SetIsShow();
            }
        }

        /// <summary>
        /// 挂单价格
        /// </summary>
        public string MouseOrderHangPrice
        {
            get { return (string)GetValue(MouseOrderHangPriceProperty); }
            set { SetValue(MouseOrderHangPriceProperty, value); }
        }

        /// <summary>
        /// 是否拖拽
        /// </summary>
        public bool IsDrag
        {
            // Read-only view of the flag that SetSelectedRect sets and clears; callers cannot
            // change it directly.
            get { return _isDrag; }
        }

        /// <summary>
        /// 是否按下
        /// </summary>
        public bool IsPressed
        {
            // Read-only view of the flag that IsPress sets and clears; SetSelectedRect also reads
            // it to decide whether deselection may reset the look.
            get { return _isPressed; }
        }

        /// <summary>
        /// 是否进行拖拽
        /// </summary>
        private bool _isDrag;

        /// <summary>
        /// 鼠标长按检测
        /// </summary>
        private bool _isPressed;

        /// <summary>
        /// 构造函数
        /// </summary>
        public MouseOrderHangCell()
        {
            // Resting background is DataUnchanged at opacity 0.01. It is kept in a field so
            // SetSelectedRect and IsPress can restore exactly this key.
            _opacityBrush = Theme.SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.DataUnchanged, 0.01);
            this.SetBackgroundKey(_opacityBrush);
            _rectangle = new Rectangle();

            // Binds the outline's Height, and below its Width, to the cell's own Height and Width,
            // so the dashed rectangle follows whatever size the cell is given.
            _rectangle.SetBinding(FrameworkElement.HeightProperty,
                new System.Windows.Data.Binding()
                {
                    Source = this,
                    Path = new PropertyPath(FrameworkElement.HeightProperty),
                });
            _rectangle.Stroke = Theme.Brushes[BrushKeys.Gray7];

            _rectangle.SetBinding(FrameworkElement.WidthProperty,
                new Binding()
                {
                    Source = this,
                    Path = new PropertyPath(FrameworkElement.WidthProperty),
                });

            // Dash pattern of 5 on and 5 off, measured in stroke-thickness units;
            // SnapsToDevicePixels keeps the thin dashes aligned to pixels.
            _rectangle.StrokeDashArray = new DoubleCollection() { 5, 5 };
            _rectangle.SnapsToDevicePixels = true;
            // Collapsed until SetSelectedRect(true) shows it.
            _rectangle.Visibility = Visibility.Collapsed;
            // Added before the text panel, so, by grid child order, the counts draw on top of the
            // outline.
            this.Children.Add(_rectangle);

            _stackPanel = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center };

            _textUnsettled = new TextBlock();

            // Short 2 by 20 bar between the two counts; SetRiseOrFall paints it in the same colour
            // as the text.
            _border = new Border
            {
                Height = 20,
                Width = 2,
                Margin = new Thickness(2, 0, 0, 0),
            };
            _textOrderNumber = new TextBlock()
            {
                Margin = new Thickness(2, 0, 0, 0),
            };
            // TextBlock.Text binds one-way by default, so setting MouseOrderNumber or
            // MouseOrderUnsettledNumber updates the text without any change callback.
            _textOrderNumber.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding()
            {
                Source = this,
                Path = new PropertyPath(MouseOrderNumberProperty),
            });
            _textUnsettled.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding()
            {
                Source = this,
                Path = new PropertyPath(MouseOrderUnsettledNumberProperty),
            });

            this.Cursor = Cursors.SizeAll;

            _stackPanel.Children.Add(_textUnsettled);
            _stackPanel.Children.Add(_border);
            _stackPanel.Children.Add(_textOrderNumber);
            // Change callbacks do not fire for default values, so these calls apply the defaults
            // directly: IsBuyOrSell true gives the DataRise colour and IsShow false hides the
            // content.
            SetRiseOrFall();
            SetIsShow();
            this.Children.Add(_stackPanel);
        }

        /// <summary>
        /// 设置背景
        /// </summary>
        public void SetRiseOrFall()
        {
            // true paints all three parts with DataRise and false paints them with DataFall, so
            // text and bar always share one colour.
            if (MouseOrderHangCellIsBuyOrSell)
            {
                _textUnsettled.SetForegroundKey(BrushKeys.DataRise);
                _border.SetBackgroundKey(BrushKeys.DataRise);
                _textOrderNumber.SetForegroundKey(BrushKeys.DataRise);
            }
            else
            {
                _textUnsettled.SetForegroundKey(BrushKeys.DataFall);
                _border.SetBackgroundKey(BrushKeys.DataFall);
                _textOrderNumber.SetForegroundKey(BrushKeys.DataFall);
            }
        }

        /// <summary>
        /// 展示
        /// </summary>
        public void SetIsShow()
        {
            if (MouseOrderHangCellIsShow)
            {
                // Chained assignment gives all three parts one visibility; the Hidden value in the
                // other branch keeps their layout width, so the cell does not resize when toggled.
                _textUnsettled.Visibility = _border.Visibility = _textOrderNumber.Visibility = Visibility.Visible;
            }
            else
            {
                _textUnsettled.Visibility = _border.Visibility = _textOrderNumber.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// 是否选中
        /// </summary>
        /// <param name="isshow"></param>
        public void SetSelectedRect(bool isshow)
        {
            // Selection shows a Blue4 background and the dashed outline, and marks the cell as
            // being dragged.
            if (isshow)
            {
                this.SetBackgroundKey(BrushKeys.Blue4);
                _rectangle.Visibility = Visibility.Visible;
                _isDrag = true;
            }
            else
            {
                // A held press wins over deselection, and the Blue6 background and the outline
                // stay until IsPress(false). Example: IsPress(true) then SetSelectedRect(false)
                // leaves _isPressed true, so only _isDrag is cleared.
                if (!_isPressed)
                {
                    _rectangle.Visibility = Visibility.Collapsed;
                    this.SetBackgroundKey(_opacityBrush);
                }
                // Cleared in both branches, so IsDrag reports false after any deselect, even while
                // the cell is still pressed.
                _isDrag = false;
            }
        }

        /// <summary>
        /// 是否按下
        /// </summary>
        /// <param name="isshow"></param>
        public void IsPress(bool isshow)
        {
            // Press switches to a Blue6 background but leaves the outline's visibility as it was.
            if (isshow)
            {
                this.SetBackgroundKey(BrushKeys.Blue6);
                _isPressed = true;
            }
            else
            {
                // Release clears the flag and then resets background and outline without checking
                // _isDrag; a later SetSelectedRect(true) is needed to show the selection look
                // again.
                _isPressed = false;
                this.SetBackgroundKey(_opacityBrush);
                _rectangle.Visibility = Visibility.Collapsed;
            }
        }
    }
}
