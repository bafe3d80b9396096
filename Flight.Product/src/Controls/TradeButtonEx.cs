/*
 * Draws a fixed 86x26 trade button: a rounded bordered box with a bold centred label that dims to
 * 70% opacity under the mouse, plus an auto-stop mark for every button type except Flat. It holds
 * the position and price the button acts on. ButtonAction derives a close label from the position
 * side for Flat buttons, and GetLimitVolume caps volume at the held position. SetForegroundKey and
 * UpdateStopMark push colour and account status into the child parts.
 */
using System.Windows;
using System.Windows.Controls;
using Flight.Base;
using Privotec.UI;
using Privotec.UI.Controls;
using Jalsavan.Sdk;

namespace Flight.Product.Controls
{
    public class TradeButtonEx : UserControl
    {
        /// <summary>
        /// Null for Flat buttons; every use goes through ?. so the stop mark is skipped for them.
        /// </summary>
        readonly AutoStopIconMarkControl _stopMark;
        double _price;
        PositionInfo _positionInfo;
        public DirectionType Direction;
        public readonly TradeButtonType BtnType;
        Border border;
        TextBlock txtName;
        Border btn;
        public TradeButtonEx(TradeButtonType type)
        {
            // Assigned directly rather than through Price, so Price reads NaN until it is first
            // set.
            _price = double.NaN;
            border = new Border { BorderThickness = new Thickness(1) };
            txtName = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            btn = new Border { CornerRadius = new CornerRadius(2), HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch };
            BtnType = type;
            border.CornerRadius = new CornerRadius(2);
            border.SetBackgroundKey(BrushKeys.Blue4);
            border.Child = btn;
            txtName.FontWeight = FontWeights.Bold;
            txtName.FontSize = 14;
            btn.Child = txtName;
            btn.SetBackgroundKey(BrushKeys.F1);

            MouseEnter += (sender, e) => Opacity = 0.7;
            MouseLeave += (sender, e) => Opacity = 1;

            Grid grid = new Grid();
            grid.Children.Add(border);
            if (BtnType != TradeButtonType.Flat)
            {
                _stopMark = new AutoStopIconMarkControl();
                grid.Children.Add(_stopMark);
            }
            Content = grid;
            Width = 86;
            Height = 26;
        }

        public void SetForegroundKey(string brushKey)
        {
            border.SetBorderBrushKey(brushKey);
            txtName.SetForegroundKey(brushKey);
            _stopMark?.SetBackgroundBrushKey(brushKey);
        }

        public string ButtonAction
        {
            get
            {
                // For Flat buttons the label follows the held position: no position gives the
                // generic close text, and Long and Short each get their own text. Any other side
                // falls through to the label text.
                if (BtnType == TradeButtonType.Flat)
                {
                    if (_positionInfo == null)
                    {
                        return "平仓";
                    }
                    else if (_positionInfo.PosSide == PosSide.Long)
                    {
                        return "平多";
                    }
                    else if (_positionInfo.PosSide == PosSide.Short)
                    {
                        return "平空";
                    }
                }
                return this.txtName.Text;
            }
        }

        public double Price
        {
            get { return _price; }
            set
            {
                _price = value;
                // NaN is stored as 0, so after any assignment Price is never NaN.
                if (double.IsNaN(value))
                {
                    _price = 0;
                }
            }
        }

        public string Text
        {
            get
            {
                return txtName.Text;

            }
            set
            {
                txtName.Text = value;
            }
        }

        public int GetLimitVolume()
        {
            // With no position the limit is 0; otherwise it is PositionInfo.Position.
            if (_positionInfo == null)
            {
                return 0;
            }
            return _positionInfo.Position;
        }

        public PositionInfo PositionInfo
        {
            get { return _positionInfo; }
            set
            {
                if (!ReferenceEquals(this._positionInfo, value))
                {
                    _positionInfo = value;
                }
            }
        }

        public void UpdateStopMark(BrokerAccount account, Code_F code)
        {
            _stopMark?.UpdateStatus(account, code);
        }
    }
}
