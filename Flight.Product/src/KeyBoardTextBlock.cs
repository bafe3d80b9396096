/*
 * Border that displays one price cell. A centered TextBlock is bound to KeyBoardTextPrice, and
 * four dependency properties restyle the cell through change callbacks. IsLastPrice draws or
 * removes a one-pixel border, IsRiseOrFall picks the text color, IsBuyOrSell tints the background,
 * and IsBold sets the font weight. The callbacks only forward to public instance methods, which
 * can also be called directly to reapply a style.
 */
using Privotec.UI;
using Privotec.UI.Controls;
using static Privotec.UI.Theme;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Data;

namespace Flight.Product
{
    public class KeyBoardTextBlock : Border
    {
        /// <summary>
        /// No change callback: the text updates purely through the binding set up in the
        /// constructor.
        /// </summary>
        public static readonly DependencyProperty KeyBoardTextPriceProperty =
DependencyProperty.Register("KeyBoardTextPrice",typeof(string), typeof(KeyBoardTextBlock),
    new PropertyMetadata( "",null));

        public string KeyBoardTextPrice
        {
            get { return (string)GetValue(KeyBoardTextPriceProperty); }
            set { SetValue(KeyBoardTextPriceProperty, value); }
        }

        /// <summary>
        /// Its callback is KeyBoardTextPricePropertyChangedCallback, which runs SetNewPrice;
        /// setting the price text itself does not call it.
        /// </summary>
        public static readonly DependencyProperty IsLastPriceProperty =
DependencyProperty.Register("IsLastPrice", typeof(bool), typeof(KeyBoardTextBlock),
    new PropertyMetadata(false, KeyBoardTextPricePropertyChangedCallback));

        public bool IsLastPrice
        {
            get { return (bool)GetValue(IsLastPriceProperty); }
            set { SetValue(IsLastPriceProperty, value); }
        }

        /// <summary>
        /// Default null. WPF runs a change callback only when the value actually changes, so a cell
        /// that keeps its defaults never runs SetRiseOrFall, SetBuyOrSellBackColor or
        /// SetFontWeight. It shows the plain Border and TextBlock appearance until a value changes.
        /// </summary>
        public static readonly DependencyProperty IsRiseOrFallProperty =
DependencyProperty.Register("IsRiseOrFall", typeof(bool?), typeof(KeyBoardTextBlock),
    new PropertyMetadata(null, IsRiseOrFallPropertyChangedCallback));

        public bool? IsRiseOrFall
        {
            get { return (bool?)GetValue(IsRiseOrFallProperty); }
            set { SetValue(IsRiseOrFallProperty, value); }
        }

        public static readonly DependencyProperty IsBuyOrSellProperty =
DependencyProperty.Register("IsBuyOrSell", typeof(bool?), typeof(KeyBoardTextBlock),
    new PropertyMetadata(null, IsBuyOrSellPropertyChangedCallback));

        public bool? IsBuyOrSell
        {
            get { return (bool?)GetValue(IsBuyOrSellProperty); }
            set { SetValue(IsBuyOrSellProperty, value); }
        }

        public static readonly DependencyProperty IsBoldProperty =
DependencyProperty.Register("IsBold", typeof(bool), typeof(KeyBoardTextBlock),
    new PropertyMetadata(false, IsBoldPropertyChangedCallback));

        public bool IsBold
        {
            get { return (bool)GetValue(IsBoldProperty); }
            set { SetValue(IsBoldProperty, value); }
        }

        public static void KeyBoardTextPricePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as KeyBoardTextBlock).SetNewPrice();
        }

        private TextBlock _textBlock = new TextBlock();
        /// <summary>
        /// The binding uses this control as Source and a path built from the dependency property
        /// itself, so any set of KeyBoardTextPrice, including one through a binding on this
        /// element, reaches the inner text.
        /// </summary>
        public KeyBoardTextBlock()
        {
            this.Child = _textBlock;
            _textBlock.VerticalAlignment = VerticalAlignment.Center;
            _textBlock.HorizontalAlignment = HorizontalAlignment.Center;
            _textBlock.SetBinding(TextBlock.TextProperty,new Binding()
            {
                Source = this,
                Path =new PropertyPath(KeyBoardTextPriceProperty),
            });
        }

        public static void IsRiseOrFallPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as KeyBoardTextBlock).SetRiseOrFall();
        }

        public static void IsBuyOrSellPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as KeyBoardTextBlock).SetBuyOrSellBackColor();
        }

        public static void IsBoldPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as KeyBoardTextBlock).SetFontWeight();
        }

        /// <summary>
        /// Thickness and brush are switched together: 1 with DataUnchanged when IsLastPrice is
        /// true, 0 with Transparent otherwise.
        /// </summary>
        public void SetNewPrice()
        {
            if (IsLastPrice)
            {
                this.BorderThickness = new Thickness(1);
				this.SetBorderBrushKey(BrushKeys.DataUnchanged);
            }
            else
            {
                this.BorderThickness = new Thickness(0);
                this.SetBorderBrushKey(BrushKeys.Transparent);
            }
        }

        /// <summary>
        /// Null falls back to the neutral C2 foreground; otherwise true selects DataRise and false
        /// DataFall.
        /// </summary>
        public void SetRiseOrFall()
        {
            if (IsRiseOrFall == null)
            {
                _textBlock.SetForegroundKey(BrushKeys.C2);
            }
            else
            {
                if (IsRiseOrFall.Value)
                {
                    _textBlock.SetForegroundKey(BrushKeys.DataRise);
                }
                else
                {
                    _textBlock.SetForegroundKey(BrushKeys.DataFall);
                }
            }
        }

        public void SetBuyOrSellBackColor()
        {
            if (IsBuyOrSell == null)
            {
                this.SetBackgroundKey(BrushKeys.Transparent);
            }
            else
            {
                if (IsBuyOrSell.Value)
                {
                    // MakeOpacityBrushKey derives a key for Red6 at opacity 0.2, so true gives a
                    // faint red background; false uses Green6 the same way, and null clears the
                    // background to Transparent.
                    string brush = SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.Red6, 0.2);
                    this.SetBackgroundKey(brush);
                }
                else
                {
                    string brush = SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.Green6, 0.2);

                    this.SetBackgroundKey(brush);
                }
            }
        }

        public void SetFontWeight()
        {
            this._textBlock.FontWeight = this.IsBold ? FontWeights.Bold : FontWeights.Normal;
        }
    }
}
