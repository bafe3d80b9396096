using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Interface;
using Privotec.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Jalsavan.Sdk;

namespace Flight.Quote
{
    /// <summary>
    /// The traded volume at each price of one security (分价量), for the mouse order ladder:
    /// while started it asks the data centre for the price-volume distribution every few seconds
    /// and raises <see cref="VolumnPriceChange"/> with the volumes by price (the key is the price
    /// as text; the active buy volume is the long side, the active sell volume the short side).
    /// </summary>
    public class VolumnPriceDataFeed
    {
        private const int IntervalMs = 3000;

        private static readonly List<QuoteField> _fields = new()
        {
            QuoteFields.latest,
            QuoteFields.transaction_volume_shou,
            QuoteFields.transaction_count,
            QuoteFields.out_volume,
            QuoteFields.in_volume,
        };

        private Timer _timer;

        public Security security;

        public event Action<ConcurrentDictionary<string, PriceVolumeDetail>> VolumnPriceChange;

        public void StartSubVolumnPrice()
        {
            StopVolumnPrice();
            _timer = new Timer(_ => Request(), null, 0, IntervalMs);
        }

        public void StopVolumnPrice()
        {
            _timer?.Dispose();
            _timer = null;
        }

        private async void Request()
        {
            var sec = security;
            if (sec == null || sec.IsBad)
                return;
            try
            {
                var response = await DataCenterWrap.RequestPriceVolumeDistributionV2(sec, _fields);
                if (response == null || response.IsBad || _timer == null)
                    return;
                var byPrice = new ConcurrentDictionary<string, PriceVolumeDetail>();
                foreach (var record in response.Records)
                {
                    double Value(QuoteField field) => record.Values.TryGetValue(field, out var v) ? new FieldValue(v).ValueAsDouble() : 0;
                    var price = Value(QuoteFields.latest);
                    byPrice[((decimal)price).ToString()] = new PriceVolumeDetail
                    {
                        TransactionVolume = Value(QuoteFields.transaction_volume_shou),
                        TransactionTimes = Value(QuoteFields.transaction_count),
                        MoreSideTransactionVolumeCount = Value(QuoteFields.out_volume),
                        LessSideTransactionVolumeCount = Value(QuoteFields.in_volume),
                    };
                }
                VolumnPriceChange?.Invoke(byPrice);
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError(ex.ToString());
            }
        }
    }
}
