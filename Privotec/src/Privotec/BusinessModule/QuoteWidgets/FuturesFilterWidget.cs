using System;
using System.Linq;
using Flight.Quote;
using Jalsavan.Sdk;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Util;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// The deal-detail filter (WidgetKeys.FuturesFilter, FuturesDetailFilter's window): the deals
    /// of the security set on it between the two times of the slider (SetTimeSliderValue), or its
    /// latest deals while no range is set (DataCenterWrap's transaction detail).
    /// </summary>
    public class FuturesFilterWidget : DealListWidget, IFutureDetailFilter
    {
        private DateTime _start = DateTime.MinValue;
        private DateTime _end = DateTime.MinValue;

        public void SetTimeSliderValue(DateTime startDate, DateTime endDate)
        {
            _start = startDate;
            _end = endDate;
            Follow();
        }

        public void ResetDataGridHeaderSortState()
        {
            List.Items.SortDescriptions.Clear();
        }

        protected override async void Follow()
        {
            int load = BeginLoad();
            var shown = security;
            if (shown.IsNullOrBad())
            {
                return;
            }
            try
            {
                var response = _start == DateTime.MinValue
                    ? await DataCenterWrap.RequestTransactionDetailV2(shown, LastDealDataFeed.Fields, MaxRows, DateTime.MinValue)
                    : await DataCenterWrap.RequestTransactionDetailV2(shown, LastDealDataFeed.Fields, PrivotecHelper.DateTimeToUnixTimeStamp(_start), PrivotecHelper.DateTimeToUnixTimeStamp(_end));
                Show(load, new TradeHistoryReplyData(response).data.Select(LastDealDataFeed.ToRow));
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError("FuturesFilterWidget load error:" + ex);
            }
        }
    }
}
