/*
 * Holds one row of trade summary values for data binding, raising PropertyChanged after each
 * property is set so a bound view can refresh. Every property except RowHeight holds a string, so
 * values arrive already formatted as text.
 */
namespace Flight.Product
{
    public class TradeSummaryData : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Stays null until something subscribes; the setters use ?. so assigning with no listener
        /// only stores the value.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private string _code;
        /// <summary>
        /// Every setter stores the value and then raises the event unconditionally, even when the
        /// new value equals the old one, so assigning the same value again still notifies
        /// listeners; nameof keeps the event's property name matching the property.
        /// </summary>
        public string Code { get { return _code; } set { _code = value; PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(Code))); } }
        private string _variety;
        public string Variety { get { return _variety; } set { _variety = value; PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(Variety))); } }
        private string _buySell;
        public string BuySell { get { return _buySell; } set { _buySell = value; PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(BuySell))); } }
        private string _openClose;
        public string OpenClose { get { return _openClose; } set { _openClose = value; PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(OpenClose))); } }
        private string _avgPrice;
        public string AvgPrice { get { return _avgPrice; } set { _avgPrice = value; PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(AvgPrice))); } }
        private string _volumn;
        public string Volumn { get { return _volumn; } set { _volumn = value; PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(Volumn))); } }
        private string _closeProfit;
        public string CloseProfit { get { return _closeProfit; } set { _closeProfit = value; PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(CloseProfit))); } }
        private string _fee;
        public string Fee { get { return _fee; } set { _fee = value; PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(Fee))); } }
        private double _rowHeight;
        /// <summary>
        /// Unlike the other properties this is a double rather than text, yet it raises the event
        /// in the same way.
        /// </summary>
        public double RowHeight { get { return _rowHeight; } set { _rowHeight = value; PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(RowHeight))); } }
        private string _hedgeFlag;
        public string HedgeFlag { get { return _hedgeFlag; } set { _hedgeFlag = value; PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(HedgeFlag))); } }
    }
}
