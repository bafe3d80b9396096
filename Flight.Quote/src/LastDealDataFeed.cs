/*
 * Set security, then call StartSubLastDealData. It drops any previous subscription, awaits a
 * trade-history job for the four Fields and hooks OnPushed, which turns each item of a push into a
 * row through ToRow. StopSubLastDealData unhooks and stops the held job; _pushJob is the only
 * state these methods share.
 */
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Interface;
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using Jalsavan.Sdk;

namespace Flight.Quote
{
    /// <summary>
    /// The latest deals (ticks) of one security: subscribes its trade history and raises
    /// <see cref="TradeHistoryRowDataChange"/> for every pushed tick, in time order.
    /// </summary>
    public class LastDealDataFeed
    {
        /// <summary>
        /// ToRow reads exactly these fields, so a field added here also needs a row property there.
        /// </summary>
        public static readonly List<QuoteField> Fields = new()
        {
            QuoteFields.latest,
            QuoteFields.volclass,
            QuoteFields.latest_transaction_volume,
            QuoteFields.transaction_count,
        };

        private DataPushJob _pushJob;

        public Security security;

        public event Action<TradeHistoryRowData> TradeHistoryRowDataChange;

        public async void StartSubLastDealData()
        {
            // Stopping first unhooks the previous job before a new one is subscribed.
            StopSubLastDealData();
            try
            {
                var job = await DataCenterWrap.SubscribeTradeHistoryV2(security, Fields);
                job.Pushed += OnPushed;
                _pushJob = job;
            }
            catch (Exception ex)
            {
                // Because the method is async void, a failed subscription is only logged, which
                // leaves _pushJob null and raises no event.
                LogHelper.Trade.LogError(ex.ToString());
            }
        }

        public void StopSubLastDealData()
        {
            // Taking and clearing the field first makes a second Stop a no-op.
            var job = _pushJob;
            _pushJob = null;
            if (job == null)
                return;
            job.Pushed -= OnPushed;
            job.Stop();
        }

        private void OnPushed(DataPushJob job, DataResponse response)
        {
            foreach (var item in new TradeHistoryReplyData(response as DataResponseV2).data)
                TradeHistoryRowDataChange?.Invoke(ToRow(item));
        }

        public static TradeHistoryRowData ToRow(TradeHistroyDataItem item)
        {
            // A field missing from an item becomes NaN rather than 0, e.g. a tick without volclass
            // gives Volclass = NaN.
            double Value(QuoteField field) => item.values.TryGetValue(field, out var v) ? v.ValueAsDouble() : double.NaN;
            return new TradeHistoryRowData
            {
                Time = item.date_time.ToString("HH:mm:ss"),
                Latest = Value(QuoteFields.latest),
                Volclass = Value(QuoteFields.volclass),
                LatestTransactionVolume = Value(QuoteFields.latest_transaction_volume),
                TransactionCount = Value(QuoteFields.transaction_count),
            };
        }
    }
}
