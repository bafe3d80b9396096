/*
 * Bindable row holding buy and sell over-price integers for one kind and type; the two prices are
 * written through the base change-notification helper, while Kind and Type are plain
 * auto-properties that notify nothing.
 */
using System;
using Jalsavan.Sdk;

namespace Flight.Product
{
    class OverPriceKindListItem : NotifyPropertyChanged
    {
        private int buyOverPrice;
        private int saleOverPrice;

        public string Kind { get; set; }

        public string Type { get; set; }
        public int BuyOverPrice
        {
            get { return buyOverPrice; }
            set
            {
                OnPropertyChanged(value, ref buyOverPrice, nameof(BuyOverPrice));
            }
        }

        public int SaleOverPrice
        {
            get { return saleOverPrice; }
            set
            {
                OnPropertyChanged(value, ref saleOverPrice, nameof(SaleOverPrice));
            }
        }
    }
}
