/*
 * Summary figures for a position row: leg description, floating income, total and lame part
 * counts, and a price difference kept as display text. Each value notifies when set.
 */
using Flight.Base;
using Jalsavan.Sdk;

namespace Flight.Product
{
    /// <summary>
    /// 持仓统计
    /// </summary>
    internal class PositionTotalVM : NotifyPropertyChanged
    {
        private string _legStatistic;
        /// <summary>
        /// 腿情况
        /// </summary>
        public string LegStatistic
        {
            get => _legStatistic;
            set => base.OnPropertyChanged(value, ref _legStatistic);
        }

        private double _dropIncomeFloat;
        /// <summary>
        /// 浮动收益
        /// </summary>
        public double DropIncomeFloat
        {
            get => _dropIncomeFloat;
            set => base.OnPropertyChanged(value, ref _dropIncomeFloat);
        }

        private int _totalParts;
        //总份数
        public int TotalParts
        {
            get => _totalParts;
            set => base.OnPropertyChanged(value, ref _totalParts);
        }

        /// <summary>
        /// Counted separately from TotalParts; nothing here checks that LameParts stays at or below
        /// the total.
        /// </summary>
        private int _lameParts;
        //瘸腿份数
        public int LameParts
        {
            get => _lameParts;
            set => base.OnPropertyChanged(value, ref _lameParts);
        }

        /// <summary>
        /// Starts as the placeholder text "--" rather than null, so a bound cell shows a dash until
        /// a real difference is set.
        /// </summary>
        private string _priceDiff = "--";
        //价差
        public string PriceDiff
        {
            get => _priceDiff;
            set => base.OnPropertyChanged(value, ref _priceDiff);
        }
    }
}
