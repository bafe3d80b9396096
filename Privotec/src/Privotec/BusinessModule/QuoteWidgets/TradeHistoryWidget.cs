/*
 * Shows the linked security's latest deals from a trade-history request, with MaxRows passed as
 * the count, then points the deal feed at that security so that each pushed deal is shown on the
 * UI thread. Following a new security, or stopping the feed, ends the previous subscription first.
 * A new subscription starts only after the snapshot is shown, and only if no later load has begun
 * and the feed is still on.
 */
using System;
using System.Linq;
using Flight.Quote;
using Jalsavan.Sdk;
using Privotec.Core;
using Privotec.Util;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// The trade history (WidgetKeys.DiyTradeHistory): the linked security's latest deals
    /// (DataCenterWrap's trade history), then each deal pushed (LastDealDataFeed), while shown.
    /// </summary>
    public class TradeHistoryWidget : DealListWidget
    {
        private readonly LastDealDataFeed _feed = new LastDealDataFeed();
        private bool _feeding;
        private int _load;

        public TradeHistoryWidget()
        {
            // Pushed deals are shown under the current _load, so they join the latest load's list.
            _feed.TradeHistoryRowDataChange += row => Dispatcher.BeginInvoke(new Action(() => Show(_load, new[] { row })));
        }

        public override void StartDataFeed()
        {
            _feeding = true;
            Follow();
        }

        public override void StopDataFeed()
        {
            _feeding = false;
            _feed.StopSubLastDealData();
        }

        protected override async void Follow()
        {
            // Stopping before anything else keeps the previous security's pushes from arriving
            // during the new request.
            _feed.StopSubLastDealData();
            int load = _load = BeginLoad();
            var shown = security;
            if (!_feeding || shown.IsNullOrBad())
            {
                return;
            }
            try
            {
                var reply = new TradeHistoryReplyData(await DataCenterWrap.RequestTradeHistoryV2(shown, DateTime.MinValue, MaxRows, LastDealDataFeed.Fields));
                // If the security changes during the request, a later Follow has raised _load, so
                // this reply is dropped and no subscription starts.
                if (load != _load || !_feeding)
                {
                    return;
                }
                Show(load, reply.data.Select(LastDealDataFeed.ToRow));
                _feed.security = shown;
                _feed.StartSubLastDealData();
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError("TradeHistoryWidget load error:" + ex);
            }
        }
    }
}
