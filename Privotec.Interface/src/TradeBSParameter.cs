/*
 * Data for one trade marker: label text, high and low prices, x index and arrow direction.
 */
namespace Privotec.Interface
{
    public class TradeBSParameter
    {
        public string TradeText { get; set; }

        public double HighPrice { get; set; }

        public double LowPrice { get; set; }

        public int XIndex { get; set; }

        public ArrowDirection Direction { get; set; }
    }
}
