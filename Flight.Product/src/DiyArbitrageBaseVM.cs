/*
 * Row state shared by the arbitrage order, position and strategy rows: a row visibility, an
 * expanded flag and a detail flag, each raising a notification through the base class when set.
 */
using Jalsavan.Sdk;
using System.Windows;

namespace Flight.Product
{
    public class DiyArbitrageBaseVM: NotifyPropertyChanged
    {
        private Visibility _rowVisibility;

        public Visibility RowVisibility
        {
            get => _rowVisibility;
            set => base.OnPropertyChanged(value, ref _rowVisibility);
        }

        private bool _isExpand;

        public bool IsExpand
        {
            get => _isExpand;
            set => base.OnPropertyChanged(value, ref _isExpand);
        }

        private bool _isDetail;

        public bool IsDetail
        {
            get => _isDetail;
            set => base.OnPropertyChanged(value, ref _isDetail);
        }
    }
}
