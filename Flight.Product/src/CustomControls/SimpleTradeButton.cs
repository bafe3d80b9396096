/*
 * A WPF trade button built in code: a bordered panel holding a label, an optional "|" separator
 * and an extra-content text. The constructor fixes ButtonType and builds the visuals through
 * InitMain, which picks the colour and starting label from that type. Setting PositionInfo or
 * Volume recomputes the label from the position's side and size. IsVerticalForm fills the panel,
 * stacking its children or placing them side by side.
 */
using Flight.Base;
using Privotec.UI;
using Privotec.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using Flight.Product.Controls;

namespace Flight.Product.CustomControls
{
    public class SimpleTradeButton : Border
    {
        PositionInfo _positionInfo;
        int _volume;
        double _showPrice;
        bool _isVerticalForm = false;

        public PositionInfo PositionInfo
        {
            get => _positionInfo;
            set
            {
                // Only reference identity is compared, so assigning the same object again after
                // changing its fields does not relabel the button.
                if (!ReferenceEquals(_positionInfo, value))
                {
                    _positionInfo = value;
                    UpdateButtonContent();
                }
            }
        }

        public int Volume
        {
            get => _volume;
            set
            {
                if (_volume != value)
                {
                    _volume = value;
                    UpdateButtonContent();
                }
            }
        }

        /// <summary>
        /// Returns the label currently shown, so it reflects the last UpdateButtonContent result,
        /// for example 锁仓 (lock) rather than the type's default 买多 (buy long).
        /// </summary>
        public string ButtonAction => txtName.Text;

        public double ShowPrice
        {
            get => _showPrice;
            set
            {
                // NaN never equals itself, so a NaN input always gets past this check and is then
                // stored and displayed as 0.
                if (_showPrice == value)
                    return;

                if (double.IsNaN(value))
                    value = 0;
                _showPrice = value;
                // SetExtraContent writes the same text block and the last write wins; re-setting
                // an unchanged price returns above, so it does not restore the price text.
                txtExtraContent.Text = _showPrice.ToString();
            }
        }

        /// <summary>
        /// Plain fields that trigger no relabel: set Direction before PositionInfo or Volume,
        /// because only those two setters call UpdateButtonContent.
        /// </summary>
        public DirectionType Direction;
        public TradeButtonType ButtonType;

        public bool IsVerticalForm
        {
            get => _isVerticalForm;
            set
            {
                _isVerticalForm = value;
                // The panel receives its children only in this setter, so the button shows no text
                // until it is assigned once. Clearing first lets it be reassigned without
                // duplicates. Only open buttons in vertical form get the separator; the horizontal
                // form never shows it.
                if (value)
                {
                    dpContent.Children.Clear();
                    dpContent.AddChildFLight(txtName, Dock.Top);
                    if (ButtonType != TradeButtonType.CloseTrade)
                        dpContent.AddChildFLight(txtSplit, Dock.Top);
                    dpContent.AddChildFLight(txtExtraContent, Dock.Top);
                }
                else
                {
                    dpContent.Children.Clear();
                    dpContent.AddChildFLight(txtName, Dock.Left);
                    dpContent.AddChildFLight(txtExtraContent, Dock.Left);
                }
            }
        }

        Border border;
        DockPanel dpContent;
        TextBlock txtName;
        TextBlock txtExtraContent, txtSplit;

        public SimpleTradeButton(TradeButtonType tradeButtonType)
        {
            border = new Border() { BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(2) };
            dpContent = new DockPanel() { LastChildFill = false, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            txtName = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            txtExtraContent = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Bottom, TextTrimming = TextTrimming.CharacterEllipsis };
            txtSplit = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4, 0, 4, 0) };
            // Must precede InitMain, because GetButtonContent and GetButtonBrushKey both read
            // ButtonType.
            ButtonType = tradeButtonType;

            InitMain();
            this.Child = border;
            // Hover feedback dims the whole control to 70% opacity and restores it on leave.
            this.MouseEnter += (sender, e) => this.Opacity = 0.7;
            this.MouseLeave += (sender, e) => this.Opacity = 1;
        }

        public void SetExtraContent(string text)
        {
            txtExtraContent.Text = text;
        }

        Border InitMain()
        {
            //构造主体(边框)
            txtName.Text = GetButtonContent();
            txtName.SetResourceReference(Control.FontSizeProperty, FontKeys.Normal);
            txtName.SetResourceReference(Control.ForegroundProperty, BrushKeys.C1);
            txtExtraContent.SetForegroundKey(Privotec.UI.BrushKeys.DataUnchanged);
            txtSplit.Text = "|";
            txtSplit.SetForegroundKey(Privotec.UI.BrushKeys.DataUnchanged);
            border.SetBorderBrushKey(GetButtonBrushKey());
            // The theme brush is cloned so that lowering its opacity to 0.2 affects only this
            // button's fill, while the border keeps the full-strength colour.
            var back = Theme.Brushes[GetButtonBrushKey()].Clone();
            back.Opacity = 0.2;
            border.Background = back;
            border.Child = dpContent;
            return border;
        }

        string GetButtonBrushKey()
        {
            // OpenBuy and any other type not matched below keep Red4; CloseTrade uses Blue6 and
            // OpenSell uses Green5.
            string backgroundBrushKey = BrushKeys.Red4;
            if (ButtonType == TradeButtonType.CloseTrade)
            {
                backgroundBrushKey = BrushKeys.Blue6;
            }
            else if (ButtonType == TradeButtonType.OpenSell)
            {
                backgroundBrushKey = BrushKeys.Green5;
            }
            return backgroundBrushKey;
        }

        string GetButtonContent()
        {
            // The labels read buy long (买多), close position (平仓) and sell short (卖空).
            string content = "买多";
            if (ButtonType == TradeButtonType.CloseTrade)
            {
                return "平仓";
            }
            else if (ButtonType == TradeButtonType.OpenSell)
            {
                return "卖空";
            }

            return content;
        }

        void UpdateButtonContent()
        {
            // For an OpenBuy button with a short position of 5: Volume 3 gives 5 >= 3 and shows 锁仓
            // (lock), while Volume 8 shows 加多 (add long). A PosSide other than Long or Short
            // leaves the previous label unchanged.
            if (ButtonType == TradeButtonType.OpenBuy)
            {
                // DirectionType.Both overrides any position and always shows the add label.
                if (Direction == DirectionType.Both)
                {
                    txtName.Text = "加多";
                    return;
                }

                if (_positionInfo == null)
                {
                    txtName.Text = "买多";
                    return;
                }

                if (_positionInfo.PosSide == PosSide.Long)
                {
                    txtName.Text = "加多";
                }
                else if (_positionInfo.PosSide == PosSide.Short)
                {
                    if (_positionInfo.Position >= Volume)
                    {
                        txtName.Text = "锁仓";
                    }
                    else
                    {
                        txtName.Text = "加多";
                    }
                }
            }
            else if (ButtonType == TradeButtonType.OpenSell)
            {
                // Mirrors the buy branch with the sides swapped: an existing long position at
                // least as large as Volume shows 锁仓.
                if (Direction == DirectionType.Both)
                {
                    txtName.Text = "加空";
                    return;
                }

                if (_positionInfo == null)
                {
                    txtName.Text = "卖空";
                    return;
                }

                if (_positionInfo.PosSide == PosSide.Short)
                {
                    txtName.Text = "加空";
                }
                else if (_positionInfo.PosSide == PosSide.Long)
                {
                    if (_positionInfo.Position >= Volume)
                    {
                        txtName.Text = "锁仓";
                    }
                    else
                    {
                        txtName.Text = "加空";
                    }
                }
            }
            else if (ButtonType == TradeButtonType.CloseTrade)
            {
                if (_positionInfo == null)
                {
                    txtName.Text = "平仓";
                    return;
                }

                // A close button names the side being closed: 平多 (close long) or 平空 (close short).
                if (_positionInfo.PosSide == PosSide.Long)
                {
                    txtName.Text = "平多";
                }
                else if (_positionInfo.PosSide == PosSide.Short)
                {
                    txtName.Text = "平空";
                }
            }
        }
    }
}
