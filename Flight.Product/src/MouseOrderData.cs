using Jalsavan.Sdk;

namespace Flight.Product
{
    /// <summary>
    /// One row (one price) of the mouse order ladder: the book, the last deal, the account's
    /// resting orders and the volume traded at that price, as its cells show them.
    /// </summary>
    public class MouseOrderData : NotifyPropertyChanged
    {
        private int _allNumber;
        private int _currentNumber;
        private int _lastNumber;
        private bool _isShowCurrentNumber;
        private bool _isBuyOrSell;
        private int _dealNumber;
        private string _dealNumberBrushKey;
        private bool _mouseOrderLastDealCell;
        private bool _isBuyRightNow;
        private bool _isSellRightNow;
        private bool _isHangCellIsShow;
        private string _orderNumber;
        private string _unsettledNumber;
        private bool _isPositionBuy;
        private bool _isNumberCellIsShow;
        private bool _isLastPrice;
        private bool? _isRiseOrFall;
        private bool? _isLimitOrDropPrice;
        private bool _mouseOrderVolumnPriceCellIsShow;
        private int _volumnPriceLongNumber;
        private int _volumnPriceShortNumber;
        private int _volumnPriceMaxNumber;
        private string _price;

        /// <summary>The largest volume of the ten book levels (the same on every row).</summary>
        public int AllNumber
        {
            get => _allNumber;
            set => OnPropertyChanged(value, ref _allNumber);
        }

        /// <summary>The book volume at this price.</summary>
        public int CurrentNumber
        {
            get => _currentNumber;
            set => OnPropertyChanged(value, ref _currentNumber);
        }

        /// <summary>The change of the book volume since the last quote.</summary>
        public int LastNumber
        {
            get => _lastNumber;
            set => OnPropertyChanged(value, ref _lastNumber);
        }

        /// <summary>Whether the book volume is shown.</summary>
        public bool IsShowCurrentNumber
        {
            get => _isShowCurrentNumber;
            set => OnPropertyChanged(value, ref _isShowCurrentNumber);
        }

        /// <summary>Whether the book volume at this price is on the sell side.</summary>
        public bool IsBuyOrSell
        {
            get => _isBuyOrSell;
            set => OnPropertyChanged(value, ref _isBuyOrSell);
        }

        /// <summary>The last tick's volume when it traded at this price.</summary>
        public int DealNumber
        {
            get => _dealNumber;
            set => OnPropertyChanged(value, ref _dealNumber);
        }

        /// <summary>The brush of DealNumber.</summary>
        public string DealNumberBrushKey
        {
            get => _dealNumberBrushKey;
            set => OnPropertyChanged(value, ref _dealNumberBrushKey);
        }

        /// <summary>Whether the last-deal cell shows.</summary>
        public bool MouseOrderLastDealCell
        {
            get => _mouseOrderLastDealCell;
            set => OnPropertyChanged(value, ref _mouseOrderLastDealCell);
        }

        /// <summary>Whether a buy at this price trades at once (at or above the ask).</summary>
        public bool IsBuyRightNow
        {
            get => _isBuyRightNow;
            set => OnPropertyChanged(value, ref _isBuyRightNow);
        }

        /// <summary>Whether a sell at this price trades at once (at or below the bid).</summary>
        public bool IsSellRightNow
        {
            get => _isSellRightNow;
            set => OnPropertyChanged(value, ref _isSellRightNow);
        }

        /// <summary>Whether the resting-order cell shows.</summary>
        public bool IsHangCellIsShow
        {
            get => _isHangCellIsShow;
            set => OnPropertyChanged(value, ref _isHangCellIsShow);
        }

        /// <summary>The volume of the account's resting orders at this price.</summary>
        public string OrderNumber
        {
            get => _orderNumber;
            set => OnPropertyChanged(value, ref _orderNumber);
        }

        /// <summary>The unfilled part of those orders.</summary>
        public string UnsettledNumber
        {
            get => _unsettledNumber;
            set => OnPropertyChanged(value, ref _unsettledNumber);
        }

        /// <summary>Whether the resting orders buy.</summary>
        public bool IsPositionBuy
        {
            get => _isPositionBuy;
            set => OnPropertyChanged(value, ref _isPositionBuy);
        }

        /// <summary>Whether the volume cell shows.</summary>
        public bool IsNumberCellIsShow
        {
            get => _isNumberCellIsShow;
            set => OnPropertyChanged(value, ref _isNumberCellIsShow);
        }

        /// <summary>Whether this is the last price.</summary>
        public bool IsLastPrice
        {
            get => _isLastPrice;
            set => OnPropertyChanged(value, ref _isLastPrice);
        }

        /// <summary>Above (true), below (false) or at (null) the previous settlement.</summary>
        public bool? IsRiseOrFall
        {
            get => _isRiseOrFall;
            set => OnPropertyChanged(value, ref _isRiseOrFall);
        }

        /// <summary>The upper (true) or lower (false) limit price, else null.</summary>
        public bool? IsLimitOrDropPrice
        {
            get => _isLimitOrDropPrice;
            set => OnPropertyChanged(value, ref _isLimitOrDropPrice);
        }

        /// <summary>Whether the volume-by-price cell shows.</summary>
        public bool MouseOrderVolumnPriceCellIsShow
        {
            get => _mouseOrderVolumnPriceCellIsShow;
            set => OnPropertyChanged(value, ref _mouseOrderVolumnPriceCellIsShow);
        }

        /// <summary>The active buy volume traded at this price.</summary>
        public int VolumnPriceLongNumber
        {
            get => _volumnPriceLongNumber;
            set => OnPropertyChanged(value, ref _volumnPriceLongNumber);
        }

        /// <summary>The active sell volume traded at this price.</summary>
        public int VolumnPriceShortNumber
        {
            get => _volumnPriceShortNumber;
            set => OnPropertyChanged(value, ref _volumnPriceShortNumber);
        }

        /// <summary>The largest volume traded at any price (the bars' scale).</summary>
        public int VolumnPriceMaxNumber
        {
            get => _volumnPriceMaxNumber;
            set => OnPropertyChanged(value, ref _volumnPriceMaxNumber);
        }

        /// <summary>The price of the row.</summary>
        public string Price
        {
            get => _price;
            set => OnPropertyChanged(value, ref _price);
        }
    }
}
