/*
 * Bindable row of stop settings for one variety: loss and profit as integer point counts, which
 * raise change notifications, next to the variety name, code and price step, which are plain
 * properties.
 */
using System.ComponentModel.DataAnnotations;
using Jalsavan.Sdk;

namespace Flight.Product
{
    class StopOrderKindListItem : NotifyPropertyChanged
    {
        private int _lossPoints;
        private int _profitPoints;

        public string VarietyName { get; set; }

        public string VarietyCode { get; set; }

        public double PriceStep { get; set; }

        public int LossPoints
        {
            get => _lossPoints;
            set => OnPropertyChanged(value, ref _lossPoints, nameof(LossPoints));
        }

        public int ProfitPoints
        {
            get => _profitPoints;
            set => OnPropertyChanged(value, ref _profitPoints, nameof(ProfitPoints));
        }
    }
}
