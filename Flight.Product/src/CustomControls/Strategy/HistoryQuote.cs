/*
 * Fetches a security's trade history and keeps only the ticks whose time lies inside the window
 * given at construction, turning each into a HistoryQuoteInfo with time, last price and last
 * volume. RequestHistoryData drives the path: it requests the data, wraps the reply, filters and
 * converts it in HandleHistoryData, and then returns HistoryQuoteList. Entries accumulate in that
 * list across calls, since nothing here clears it.
 */
using Flight.API;
using Flight.Base;
using Jalsavan.Sdk;

namespace Flight.Product.CustomControls.Strategy;

using Privotec.Core;
using Privotec.Sdk;
using Privotec.Util;

internal class HistoryQuote
{
    public List<HistoryQuoteInfo> HistoryQuoteList { get; private set; } = new();

    private DateTime _startTime;

    private DateTime _endTime;

    /// <summary>
    /// These fields are requested for every tick, and ConvertData reads the price and volume from
    /// them.
    /// </summary>
    private readonly List<QuoteField> _tradeFields = new()
    {
        QuoteFields.date_time,
        QuoteFields.latest,
        QuoteFields.volclass,
        QuoteFields.latest_transaction_volume,
        QuoteFields.transaction_count,
    };

    public HistoryQuote(DateTime start, DateTime end)
    {
        _startTime = start;
        _endTime = end;
    }

    /// <summary>
    /// Returns the accumulated list on success; any exception from the request or the reply
    /// wrapping is logged and null is returned instead.
    /// </summary>
    public async Task<List<HistoryQuoteInfo>?> RequestHistoryData(Code_F code)
    {
        try
        {
            var replydata = await DataCenterWrap.RequestTradeHistoryV2(new Security(code.CodeModel?.MarketCode, code.CodeModel.Code),
                0, 0, _tradeFields);
            HandleHistoryData(new TradeHistoryReplyData(replydata));
            return HistoryQuoteList;
        }
        catch (Exception ex)
        {
            LogHelper.Trade.LogError(ex.ToString());
        }
        return null;
    }

    public void HandleHistoryData(TradeHistoryReplyData reply)
    {
        if (reply == null || reply.data == null)
            return;
        foreach (var data in reply.data)
        {
            // Both bounds are inclusive: with a window of 09:00 to 10:00, a tick at 10:00:00 is
            // kept and one at 10:00:01 is skipped.
            if (data.date_time < _startTime || data.date_time > _endTime)
                continue;
            var info = ConvertData(data);
            if (info != null)
            {
                HistoryQuoteList.Add(info);
            }
        }
    }

    /// <summary>
    /// Returns null, which HandleHistoryData skips, when reading or converting a value throws; the
    /// error is logged so one bad tick does not abort the whole batch.
    /// </summary>
    private HistoryQuoteInfo? ConvertData(TradeHistroyDataItem dataItem)
    {
        try
        {
            var dateTime = dataItem.date_time;
            var last = FieldValue.bad_value;
            var latestVolume = FieldValue.bad_value;
            var volclass = FieldValue.bad_value;

            dataItem.values.TryGetValue(QuoteFields.latest, out last);
            dataItem.values.TryGetValue(QuoteFields.latest_transaction_volume, out latestVolume);
            dataItem.values.TryGetValue(QuoteFields.volclass, out volclass);
            return new HistoryQuoteInfo
            {
                DateTime = dateTime,
                LastPrice = last.ValueAsDouble(),
                LastVolume = latestVolume.ValueAsInt32()
            };
        }
        catch (Exception ex)
        {
            LogHelper.Trade.LogError(ex.ToString());
        }

        return null;
    }
}
