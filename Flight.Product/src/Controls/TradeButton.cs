/*
 * Builds an order button whose colours, default text and extra parts depend on the TradeButtonType
 * fixed at construction. A bordered vertical stack shows a message label (the price, or a fixed
 * note for Close), a one-pixel divider and a bold action text. Buy and Sell buttons also carry a
 * stop-loss mark overlay. A Close button instead owns a popup with a CloseBtnSelectTip that opens
 * on focus or mouse-up when IsShowPopup is set and Direction is Both, and it forwards the chosen
 * PosSide through OperateClick. UpdateButtonContent recomputes the action text whenever
 * PositionInfo or Volume changes, unless IsTwoKey is set.
 */
using Jalsavan.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using Flight.Base;
using System.Windows.Controls.Primitives;

namespace Flight.Product.Controls
{
    /// <summary>
    /// 下单按钮
    /// </summary>
    public class TradeButton : UserControl
    {
        /// <summary>
        /// Its border brush is picked by ButtonBrushKey; on Loaded its background becomes a copy of
        /// that brush at 20% opacity.
        /// </summary>
        private Border border;
        private TextBlock txtName;
        /// <summary>
        /// Holds txtName and is also the popup's placement target, and its width is used to centre
        /// the popup.
        /// </summary>
        private Border button = new Border() { CornerRadius = new CornerRadius(2), Width = 86, Height = 26 };
        /// <summary>
        /// A Close button shows a fixed note here; for other buttons the Price setter writes the
        /// number.
        /// </summary>
        public Label message = new Label() { Content = "", Height = 30, HorizontalAlignment = HorizontalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center };
        /// <summary>
        /// Checked by ShowCloseBtnTip; when false, the close popup never opens.
        /// </summary>
        private bool _isShowPopup = false;
        private Popup popup;
        private CloseBtnSelectTip closeBtnSelectTip;

        public bool IsShowPopup
        {
            get { return _isShowPopup; }
            set { _isShowPopup = value; }
        }

        /// <summary>
        /// The setter reruns UpdateButtonContent; the switch in that method reads this field
        /// directly.
        /// </summary>
        private PositionInfo _positionInfo;

        public PositionInfo PositionInfo
        {
            get
            {
                return _positionInfo;
            }
            set
            {
                _positionInfo = value;
                UpdateButtonContent();
            }
        }
        /// <summary>
        /// A plain field: changing it does not refresh the text, so call UpdateButtonContent
        /// afterwards.
        /// </summary>
        public DirectionType Direction;




        /// <summary>
        /// Fixed at construction; it selects the colours, default text, stop mark and popup
        /// behaviour.
        /// </summary>
        public readonly TradeButtonType BtnType;

        /// <summary>
        /// 备注：止损标记
        /// </summary>
        private readonly AutoStopIconMarkControl _stopMark;

        private bool _isTwoKey = false;

        /// <summary>
        /// Raised only when the close popup reports a choice.
        /// </summary>
        public event Action<PosSide> OperateClick;

        public TradeButton(TradeButtonType type)
        {
            this.Resources = System.Windows.Application.Current.Resources;

            // Needed for the GotFocus and LostFocus handlers below to fire.
            this.Focusable = true;

            BtnType = type;

            this.border = new Border()
            {
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(2),
            };
            // Buy falls through to Red4, Sell uses Green4 and Close uses Blue6; the divider and
            // stop mark reuse the same key.
            border.SetBorderBrushKey(ButtonBrushKey());

            var containerPanel = new StackPanel() { Orientation = Orientation.Vertical };
            this.border.Child = containerPanel;

            containerPanel.Children.Add(this.message);
            // Buy uses DataRise, Sell uses DataFall, and Close falls back to DataUnchanged.
            message.SetForegroundKey(GetDataKey());

            // A one-pixel-high label filled with the button colour acts as a divider line inset 5
            // on each side.
            var spliter = new Label() { Height = 1, Margin = new Thickness(5, 0, 5, 0) };
            spliter.SetBackgroundKey(ButtonBrushKey());
            containerPanel.Children.Add(spliter);

            containerPanel.Children.Add(this.button);

            this.txtName = new TextBlock
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                FontWeight = FontWeights.Bold,
                FontSize = 16,
                Text = ButtonContent(),
            };

            this.txtName.SetResourceReference(Control.ForegroundProperty, BrushKeys.C1);

            this.button.Child = this.txtName;

            if (BtnType == TradeButtonType.Close)
            {
                message.Content = "优先平今";
            }
            this.MouseEnter += (sender, e) =>
            {
                this.Opacity = 0.7;
            };
            this.MouseLeave += (sender, e) =>
            {
                this.Opacity = 1;
            };

            this.Loaded += TradeButton_Loaded;
            Grid totalGrid = new Grid();
            // 将 Border 添加到 Grid 中
            totalGrid.Children.Add(border);
            // Close buttons get no mark, so _stopMark stays null and every use of it is
            // null-checked.
            if (BtnType != TradeButtonType.Close)
            {
                //添加止损图标标记
                _stopMark = new AutoStopIconMarkControl();
                _stopMark.SetBackgroundBrushKey(ButtonBrushKey());
                totalGrid.Children.Add(_stopMark);
            }
            this.Content = totalGrid;

            #region 自动选择平今和平昨
            // StaysOpen false closes the popup when the user clicks outside it, on top of the
            // explicit closing in ShowCloseBtnTip.
            popup = new Popup
            {
                Child = closeBtnSelectTip = new CloseBtnSelectTip(),
                AllowsTransparency = true,
                PlacementTarget = this.button,
                Placement = PlacementMode.Bottom,
                StaysOpen = false
            };
            popup.Opened += Popup_Opened;
            // Focus and mouse-up both request opening, and losing focus closes it; ShowCloseBtnTip
            // ignores all three on non-Close buttons.
            this.GotFocus += (s, e) =>
            {
                //控件获得焦点时调用ShowCloseBtnTip方法
                this.ShowCloseBtnTip(true);
            };
            this.PreviewMouseUp += (s, e) =>
            {
                //鼠标抬起时调用ShowCloseBtnTip方法
                this.ShowCloseBtnTip(true);
            };
            this.LostFocus += (s, e) =>
            {
                //控件失去焦点时调用ShowCloseBtnTip方法
                this.ShowCloseBtnTip(false);
            };
            closeBtnSelectTip.CloseClick += CloseBtnSelectTip_CloseClick;
            #endregion


        }

        /// <summary>
        /// 更新止损标记
        /// </summary>
        public void UpdateStopMark(BrokerAccount account, Code_F code)
        {
            _stopMark?.UpdateStatus(account, code);
        }

        /// <summary>
        /// 点击平今平昨按钮事件
        /// </summary>
        /// <param name="posSide"></param>
        private void CloseBtnSelectTip_CloseClick(PosSide posSide)
        {
            //如果触发，则通知订阅者进行相应处理
            OperateClick?.Invoke(posSide);
        }

        private void Popup_Opened(object sender, EventArgs e)
        {
            // 计算偏移量
            this.popup.HorizontalOffset = -(closeBtnSelectTip.ActualWidth - button.ActualWidth) / 2;
        }

        private void TradeButton_Loaded(object sender, RoutedEventArgs e)
        {
            //更新背景色
            var clone = border.BorderBrush.Clone();
            clone.Opacity = 0.2;
            border.Background = clone;
        }


        /// <summary>
        /// 按钮的 Content属性
        /// </summary>
        private string ButtonContent()
        {
            // Gives the default text before any position is known; Buy falls through to the
            // default.
            var defStr = "买多";
            if (BtnType == TradeButtonType.Close)
            {
                return "平仓";
            }
            if (BtnType == TradeButtonType.Sell)
            {
                return "卖空";
            }
            return defStr;
        }

        /// <summary>
        /// Setting true also force-collapses the stop mark and makes UpdateButtonContent leave the
        /// text alone.
        /// </summary>
        public bool IsTwoKey
        {
            get { return _isTwoKey; }
            set
            {
                _isTwoKey = value;
                if (_stopMark != null)
                {
                    _stopMark.ForceCollapsed = value;
                }
            }
        }

        /// <summary>
        /// Text set here can be overwritten by the next UpdateButtonContent unless IsTwoKey is
        /// true.
        /// </summary>
        public string ButtonAction
        {
            get { return txtName.Text; }
            set { txtName.Text = value; }
        }


        /// <summary>
        /// 按钮的 BorderBrush资源键
        /// </summary>
        private string ButtonBrushKey()
        {
            var defStr = BrushKeys.Red4;
            if (BtnType == TradeButtonType.Close)
            {
                return BrushKeys.Blue6;
            }
            if (BtnType == TradeButtonType.Sell)
            {
                return BrushKeys.Green4;
            }
            return defStr;
        }

        private string GetDataKey()
        {
            var defStr = BrushKeys.DataUnchanged;
            if (BtnType == TradeButtonType.Buy)
            {
                return BrushKeys.DataRise;
            }
            if (BtnType == TradeButtonType.Sell)
            {
                return BrushKeys.DataFall;
            }
            return defStr;
        }

        /// <summary>
        /// Starts as NaN, but the setter stores NaN as 0, so setting NaN shows "0" in the message.
        /// </summary>
        private double _price = double.NaN;

        public double Price
        {
            get => _price;
            set
            {
                _price = value;
                if (double.IsNaN(value))
                    _price = 0;

                //平仓按钮不显示任何金额，固定值
                if (BtnType != TradeButtonType.Close)
                    message.Content = _price.ToString();
            }
        }

        /// <summary>
        /// Changing it refreshes the text only when the value differs. It is compared with the held
        /// position to decide between the lock text and the add text.
        /// </summary>
        private int _volume;

        public int Volume
        {
            get => _volume;
            set
            {
                if (_volume != value)
                {
                    _volume = value;
                    //同步更新button文本
                    UpdateButtonContent();
                }
            }
        }

        /// <summary>
        /// 根据持仓方向变化，调整按钮文字
        /// </summary>
        public void UpdateButtonContent()
        {
            //仅主界面有效
            if (IsTwoKey)
                return;
            // Direction Both forces the add-long text. Without a position the text is the buy-long
            // default. With a long position the text is add-long. With a short position the text
            // is the lock text when Position >= Volume (short 5, volume 3), otherwise add-long
            // (short 5, volume 8). Any other PosSide leaves the text unchanged.
            if (BtnType == TradeButtonType.Buy)
            {
                if (Direction == DirectionType.Both)
                    txtName.Text = "加多";
                else if (PositionInfo == null)
                    txtName.Text = "买多";
                else
                {
                    switch (_positionInfo.PosSide)
                    {
                        case PosSide.Buy:
                            txtName.Text = "加多";
                            break;
                        case PosSide.Sell:
                            if (_positionInfo.Position >= Volume)
                                txtName.Text = "锁仓";
                            else
                                txtName.Text = "加多";
                            break;
                    }
                }
            }
            else if (BtnType == TradeButtonType.Sell)
            {
                // Mirror of the Buy branch, with the long and short sides swapped.
                if (Direction == DirectionType.Both)
                    txtName.Text = "加空";
                else if (PositionInfo == null)
                    txtName.Text = "卖空";
                else
                {
                    switch (_positionInfo.PosSide)
                    {
                        case PosSide.Sell:
                            txtName.Text = "加空";
                            break;
                        case PosSide.Buy:
                            if (_positionInfo.Position >= Volume)
                                txtName.Text = "锁仓";
                            else
                                txtName.Text = "加空";
                            break;
                    }
                }
            }
            else if (BtnType == TradeButtonType.Close)
            {
                // Close ignores Direction and names the side being closed; without a position it
                // shows the plain close text.
                if (PositionInfo == null)
                    txtName.Text = "平仓";
                else
                {
                    switch (_positionInfo.PosSide)
                    {
                        case PosSide.Buy:
                            txtName.Text = "平多";
                            break;
                        case PosSide.Sell:
                            txtName.Text = "平空";
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// 获取可平持仓数量
        /// </summary>
        /// <returns></returns>
        public int GetLimitVolume()
        {
            // Returns 0 without a position, so callers get a zero limit rather than a null access.
            if (_positionInfo == null)
                return 0;
            return _positionInfo.Position;
        }

        /// <summary>
        /// 显示关闭tip
        /// </summary>
        /// <param name="isOpen">是否打开tip</param>
        public void ShowCloseBtnTip(bool isOpen = false)
        {
            // Opens only on a Close button when IsShowPopup, isOpen and Direction Both all hold.
            // Every other call closes it, including a call with the default argument.
            if (BtnType != TradeButtonType.Close)
                return;
            //获取焦点显示平昨btn
            if (this.IsShowPopup && isOpen && Direction == DirectionType.Both)
            {
                popup.IsOpen = true;
            }
            else
            {
                popup.IsOpen = false;
            }
        }
    }
}
