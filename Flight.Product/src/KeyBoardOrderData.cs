/*
 * Bindable data for one row of a keyboard order display: quantities and price as strings, a
 * separator Visibility, nullable flags for rise/fall, buy/sell and last price, and a bold flag.
 * Each setter stores the value and raises PropertyChanged with the property's name, so a bound
 * view updates field by field. The flag names match the dependency properties of
 * KeyBoardTextBlock.
 */
using Privotec.UI.Controls;
using System.ComponentModel;
using System.Windows.Controls.Primitives;
using System.Windows;

namespace Flight.Product
{
    public class KeyBoardOrderData : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised on every assignment, even when the new value equals the old one, so an unchanged
        /// write still refreshes bindings.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Quantities and price are held as strings, so whatever text a caller sets is shown as
        /// given; nothing here parses or formats it.
        /// </summary>
        private string _multiNumber;

        /// <summary>
        /// 多量成交
        /// </summary>
        public string MultiNumber { get { return _multiNumber; } set { _multiNumber = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(MultiNumber))); } }


        /// <summary>
        /// 空量成交
        /// </summary>
        private string _emptyNumber;

        public string EmptyNumber { get => _emptyNumber; set { _emptyNumber = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(EmptyNumber))); } }

        /// <summary>
        /// 最新挂单数量
        /// </summary>
        private string _hangOrderNumber;

        public string HangOrderNumber
        {
            get
            {
                return _hangOrderNumber;
            }
            set
            {
                _hangOrderNumber = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HangOrderNumber)));
            }
        }

        /// <summary>
        /// 价格
        /// </summary>
        private string _price;

        public string Price { get { return _price; } set { _price = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Price))); } }

        /// <summary>
        /// 数量
        /// </summary>
        private string _number;

        public string Number
        {
            get
            {
                return _number;
            }
            set
            {
                _number = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Number)));
            }
        }

        /// <summary>
        /// 空数量
        /// </summary>
        private string _shortNumber;

        public string ShortNumber
        {
            get
            {
                return _shortNumber;
            }
            set
            {
                _shortNumber = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShortNumber)));
            }
        }
        /// <summary>
        /// 多量
        /// </summary>
        private string _longNumber;

        public string LongNumber
        {
            get
            {
                return _longNumber;
            }
            set
            {
                _longNumber = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LongNumber)));
            }
        }


        /// <summary>
        /// 多量第一字段和空量第一字段之间是否分割，分割线是否显示
        /// </summary>
        private Visibility _splitvisibility = Visibility.Collapsed;

        /// <summary>
        /// Defaults to Collapsed, so the separator stays hidden until a caller sets it.
        /// </summary>
        public Visibility Splitvisibility
        {
            get
            {
                return _splitvisibility;
            }
            set
            {
                _splitvisibility = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Splitvisibility)));
            }
        }

        /// <summary>
        /// 是否上涨或下跌
        /// </summary>
        private bool? _isRiseOrFall;

        /// <summary>
        /// Three states. For its property of the same name, KeyBoardTextBlock uses null for the
        /// neutral C2 color, true for DataRise and false for DataFall.
        /// </summary>
        public bool? IsRiseOrFall
        {
            get
            {
                return _isRiseOrFall;
            }
            set
            {
                _isRiseOrFall = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsRiseOrFall)));
            }
        }

        /// <summary>
        /// 是否是买卖单
        /// </summary>
        private bool? _isBuyOrSell;

        /// <summary>
        /// Also three states; the matching KeyBoardTextBlock property gives a transparent
        /// background for null, a faint red for true and a faint green for false.
        /// </summary>
        public bool? IsBuyOrSell
        {
            get
            {
                return _isBuyOrSell;
            }
            set
            {
                _isBuyOrSell = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsBuyOrSell)));
            }
        }

        /// <summary>
        /// Plain bool defaulting to false, unlike the nullable flags around it.
        /// </summary>
        private bool _isBold;

        public bool IsBold
        {
            get
            {
                return _isBold;
            }
            set
            {
                _isBold = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsBold)));
            }
        }


        /// <summary>
        /// 是否是最新价
        /// </summary>
        private bool? _isLastPrice;

        public bool? IsLastPrice
        {
            get
            {
                return _isLastPrice;
            }
            set
            {
                _isLastPrice = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsLastPrice)));
            }
        }

    }
}
