/*
 * Bindable row for one default order lot count, keyed by kind, type, market and price unit
 * strings; only the lot count raises change notifications.
 */
using Flight.Base;
using System;
using Jalsavan.Sdk;

namespace Flight.Product
{
    class DefaultLotsVM: NotifyPropertyChanged
    {
        private int defaultOrderLotsNum = 0;

        public string Kind { get; set; }

        public string Type { get; set; }
        public string Market { get; set; }
        public string PriceUnit { get; set; }
        public int DefaultOrderLotsNum
        {
            get { return defaultOrderLotsNum; }
            set
            {
                OnPropertyChanged(value, ref defaultOrderLotsNum, nameof(DefaultOrderLotsNum));
            }
        }
    }
}
