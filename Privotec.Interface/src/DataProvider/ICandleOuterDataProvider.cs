/*
 * Declares what a candle chart pulls from its outside data provider, on top of
 * IBaseOuterDataProvider. Callers convert between mouse X, bar index and DateTime in both
 * directions, and between mouse Y and price. They read cached bars keyed by DateTime as a plain
 * dictionary, a sorted one or an index window, and push incoming bar data in through
 * CacheCandleData. Price range, period, trade time spans and K-line type are settable state shared
 * with the caller.
 */
using Flight.Base;
using Privotec.Core;
using Privotec.Interface.Axis;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Privotec.Interface.DataProvider
{
    /// <summary>
    /// 现在系统都是通过回调函数来设置数据的，因此对于每一个绘图需要的数据都必须要有对应的外部数据提供者接口
    /// </summary>
    public interface ICandleOuterDataProvider: IBaseOuterDataProvider
    {
        #region Methods

        /// <summary>
        /// 获得当前需要取用的数据集合
        /// </summary>
        /// <returns></returns>
        CandleLineDataSet GetCandleSeriesData();
        /// <summary>
        /// The conversions below link mouse X, bar index and DateTime pairwise in both directions,
        /// so any one can be reached from any other.
        /// </summary>
        DateTime GetDatetimeByMouseX(double mouseX);
        double GetMouseXByDatetime(DateTime dateTime);
        DateTime GetDatetimeByIndex(int index);
        int GetIndexByDatetime(DateTime dateTime);
        double GetMouseXByIndex(int index);
        int GetIndexByMouseX(double mouseX);
        /// <summary>
        /// The Y-to-mouse direction returns a bool and hands the coordinate back through the out
        /// parameter, while GetYValueByMouseY returns its value directly.
        /// </summary>
        bool GetMouseYbyYValue(double YValue, out double mouseY);
        double GetYValueByMouseY(double mouseY);
        int GetXAxisCount();

        //数据单元透出provider
        double minPrice { get; set; }
        double maxPrice { get; set; }
        Period KlinePeriod
        {
            get;set;
        }
        RightArgs GetRightArgs();
        string GetDigit();
        //fix the quote to the KLineCenter .
        double FixPointToKLineCenter(double mouseX);
        /// <summary>
        /// Returns a plain Dictionary, whose enumeration order is not guaranteed, whereas
        /// GetAllCandleCacheData returns a SortedDictionary; MoreCount defaults to 0.
        /// </summary>
        Dictionary<DateTime, Dictionary<Privotec.Core.Field, Privotec.Core.FieldValue>> GetPartialCacheData(int MoreCount = 0);

        double GetOpenPriceByDateTime(DateTime dateTime);
        //非分时界面获取缓存数据
        SortedDictionary<DateTime, Dictionary<Privotec.Core.Field, Privotec.Core.FieldValue>> GetAllCandleCacheData();
        List<DateTime> GetAllCandleKeyCacheData();
        Dictionary<DateTime, Dictionary<Privotec.Core.Field, double>> GetAverageKlineCandleData();
        ///通过MoreCount获取缓存数据
        SortedDictionary<DateTime, Dictionary<Privotec.Core.Field, Privotec.Core.FieldValue>> GetAllCandleCacheData(int moreCount, out int beginIndex,out int endIndex);
        /// <summary>
        /// Read-only to callers, like stickWidth, whereas minPrice, maxPrice and LeftDefaultMargin
        /// also have setters.
        /// </summary>
        double stickInterval
        {
            get;
        }
        double stickWidth
        {
            get;
        }
        double LeftDefaultMargin
        {
            get;set;
        }
        TradeTimeSpanCollection TradeTimeSpans
        {
            get;set;
        }
        KLineType KLineType
        {
            get;set;
        }
        int MaxVisiableCount();

        #region k线回放
        bool isDataToLeftEnd
        {
            get;
        }
        #endregion

        #endregion
        #region k bar cache

        /// <summary>
        /// 缓存k线数据
        /// </summary>
        /// <param name="dataCache">k线增量数据</param>
        void CacheCandleData(CandleReplyDataV2 candle_replied, Security security, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dataCache
          , bool isRequestOtherData, bool isPushed, bool isOverlap, bool isReplay, int tradeDate);

        bool IsPushNewTimeCandle { get; }  //判断是否推送了新日期k线 期权/期货用于回放定位
        #endregion k bar cache
    }
}
