/*
 * Shows a trade button whose label follows its button type, the held position and the order
 * volume. The constructor sets the initial label from the type. Setting Volume or PositionInfo to
 * a new value reruns UpdateButtonContent, which relabels the button. Direction and Price do not
 * trigger a relabel, so after changing Direction the caller must call UpdateButtonContent itself.
 */
using Flight.Base;
using System.Windows;
using System.Windows.Controls;
using Flight.Product.Controls;
using Privotec.UI;
using Privotec.UI.Controls;

namespace Flight.Product.TradeToolBar
{
    public class TradeButton : StopMarkButton
    {
        private readonly TextBlock _tbContent;
        private int _volume;
        private PositionInfo _positionInfo;
        /// <summary>
        /// Public field with no setter logic, so assigning it leaves the label stale until
        /// UpdateButtonContent runs.
        /// </summary>
        public DirectionType Direction;
        public readonly TradeButtonType BtnType;
        /// <summary>
        /// Starts as NaN, so Price reads NaN until it is first assigned.
        /// </summary>
        private double _price = double.NaN;
        public TradeButton(TradeButtonType type)
        {
            SetResourceReference(StyleProperty, typeof(StopMarkButton));
            BtnType = type;
            _tbContent = new TextBlock() { Text = ButtonContent(), HorizontalAlignment = HorizontalAlignment.Center };
            // Close buttons keep their default foreground; Buy and Sell buttons take the C5 brush.
            if (type != TradeButtonType.Close)
            {
                _tbContent.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.C5);
            }

            ContentControlExtension.SetBackgroundKey(this, BrushKeys.F3);
            Content = _tbContent;
        }


        /// <summary>
        /// Gives only the label for a button with no position; anything other than Close or Sell
        /// falls through to "买多".
        /// </summary>
        private string ButtonContent()
        {
            string buyContent = "买多";
            if (BtnType == TradeButtonType.Close)
                return "平仓";
            if (BtnType == TradeButtonType.Sell)
                return "卖空";
            return buyContent;
        }

        /// <summary>
        /// Returns whatever label is showing now, so it changes whenever UpdateButtonContent
        /// rewrites the text.
        /// </summary>
        public string ButtonAction => _tbContent.Text;

        public double Price
        {
            get => _price;
            // A NaN assignment is stored as 0.
            set
            {
                _price = value;
                if (double.IsNaN(value))
                    _price = 0;
            }
        }

        public int Volume
        {
            get => _volume;

            // The label is rebuilt only when the volume actually changes.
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
        /// Works out the label from BtnType, Direction and the position. A PosSide other than Long
        /// or Shortage leaves the current text unchanged.
        /// </summary>
        public void UpdateButtonContent()
        {

            if (BtnType == TradeButtonType.Buy)
            {
                if (Direction == DirectionType.Both)
                {
                    _tbContent.Text = "加多";
                    return;
                }
                if (_positionInfo == null)
                {
                    _tbContent.Text = "买多";
                    return;
                }
                if (_positionInfo.PosSide == PosSide.Long)
                {
                    _tbContent.Text = "加多";
                    return;
                }

                if (_positionInfo.PosSide == PosSide.Shortage)
                {
                    // An opposite position at least as large as the order locks it. For example, a
                    // short Position of 5 with Volume 3 gives "锁仓", and Volume 8 gives "加多".
                    if (_positionInfo.Position >= Volume)
                        _tbContent.Text = "锁仓";
                    else
                        _tbContent.Text = "加多";
                    return;
                }
            }
            else if (BtnType == TradeButtonType.Sell)
            {
                if (Direction == DirectionType.Both)
                {
                    _tbContent.Text = "加空";
                    return;
                }
                if (_positionInfo == null)
                {
                    _tbContent.Text = "卖空";
                    return;
                }
                if (_positionInfo.PosSide == PosSide.Shortage)
                {
                    _tbContent.Text = "加空";
                    return;
                }

                if (_positionInfo.PosSide == PosSide.Long)
                {
                    if (_positionInfo.Position >= Volume)
                        _tbContent.Text = "锁仓";
                    else
                        _tbContent.Text = "加空";
                    return;
                }
            }
            else if (BtnType == TradeButtonType.Close)
            {
                if (_positionInfo == null)
                {
                    _tbContent.Text = "平仓";
                    return;
                }
                if (_positionInfo.PosSide == PosSide.Long)
                {
                    _tbContent.Text = "平多";
                }
                else if (_positionInfo.PosSide == PosSide.Shortage)
                {
                    _tbContent.Text = "平空";
                }
            }
        }


        /// <summary>
        /// Returns 0 with no position, otherwise the held Position.
        /// </summary>
        public int GetLimitVolume()
        {
            if (this.PositionInfo == null)
            {
                return 0;
            }
            return this.PositionInfo.Position;
        }

        public PositionInfo PositionInfo
        {
            get => _positionInfo;
            set
            {
                // Compares references, so giving a new instance always relabels. Changing the same
                // instance in place does not, and then UpdateButtonContent must be called.
                if ((object)_positionInfo != (object)value)
                {
                    _positionInfo = value;
                    UpdateButtonContent();
                }
            }
        }

    }
}
