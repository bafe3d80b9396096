/*
 * Joins the outer trend and base provider contracts and adds internal data access. It exposes the
 * current security, the cached trend and auction replies, the auction polyline series, per-key
 * multiple-trend caches, the date-time X axis and the last trade time.
 */
using System;
using System.Collections.Generic;

using Privotec.Core;
using Privotec.Interface.Axis;
using Privotec.Interface.DataProvider;

using Privotec.UI;

namespace Privotec.Interface
{
    // 趋势图组件内部使用的数据接口，为趋势图组件内部各功能组合提供必要数据接口
    public interface ITrendInnerDataProvider : ITrendOuterDataProvider, IBaseOuterDataProvider
    {
        Security security { get; }
        TrendReplyData GetAllTrendDataCache();
        AuctionReplyData GetAuctionCacheData();
        DateTimeDiscreteAxis GetXAxis();
        PolyLineDataSet GetAuctionPolylineSeriesData();
        DateTime GetTradeLastTime();
        Dictionary<string, TrendReplyData> GetMultipleTrendDataCache();
    }
}
