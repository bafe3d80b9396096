/*
 * Declares what an intraday trend chart reads from its outside provider, on top of
 * IBaseOuterDataProvider. It offers float window data keyed by DateTime, cached times and replies,
 * reference prices and auction state. It also has the same mouse-X, index, DateTime and mouse-Y
 * conversions as the candle provider, grid line indexes, and a day/half switch flag that callers
 * read and then reset.
 */
using Flight.Base;
using Privotec.Core;
using System;
using System.Collections.Generic;
using System.Windows;
namespace Privotec.Interface.DataProvider
{
    /// <summary>
    /// 现在系统都是通过回调函数来设置数据的，因此对于每一个绘图需要的数据都必须要有对应的外部数据提供者接口
    /// </summary>
    public interface ITrendOuterDataProvider: IBaseOuterDataProvider
    {
        #region Methods

        /// <summary>
        /// 获取分时的浮动窗口的集合
        /// </summary>
        /// <returns>字典</returns>
        Dictionary<DateTime, FloatWindowDataSet> GetFloatWindowDic();

        List<DateTime> GetAllTrendCacheData();

        /// <summary>
        /// 获取昨结或者昨日的收盘价，期权画昨收线用
        /// </summary>
        /// <returns>昨结价或者昨收价</returns>
        double GetPreCloseOrSettlement();

        double GetPreClose();

        /// <summary>
        /// 获得分时界面的数值精度
        /// </summary>
        /// <returns>数值精度</returns>
        string GetDigit();

        /// <summary>
        /// 分时界面证券是否集合竞价阶段
        /// </summary>
        /// <returns>true：是，false：否</returns>
        bool GetAuctionState();

        double GetGlobalMultipleTrendCount();

        /// <summary>
        /// Declared here rather than inherited, since this interface extends only
        /// IBaseOuterDataProvider and not ICandleOuterDataProvider.
        /// </summary>
        DateTime GetDatetimeByMouseX(double mouseX);
        double GetMouseXByDatetime(DateTime dateTime);
        DateTime GetDatetimeByIndex(int index);
        int GetIndexByDatetime(DateTime dateTime);
        double GetMouseXByIndex(int index);  
        int GetIndexByMouseX(double mouseX);
        int GetXAxisCount();
        bool GetMouseYbyYValue(double YValue, out double mouseY);
        double GetYValueByMouseY(double MouseY);       
        int GetIndexOfContainedDatetime(DateTime dateTime);
        /// <summary>
        /// Returns the cached replies as TrendReplyDataItem objects, while GetAllTrendCacheData
        /// above gives only a list of DateTime values.
        /// </summary>
        List<TrendReplyDataItem> GetCachedTrendRepliedData();
        SortedDictionary<int, double> GetGridLineIndex();

        //获取X轴证券日期相关信息
        Tuple<DateTime?, DateTime?, DateTime?, bool, bool> GetXAsixSecurityDateTimeInfos();

        //表示是分时与实际时均有数据，需要视情况切换
        bool GetDayHalfSwitchFlag();

        //重置切换标志
        void ResetDayHalfSwitchFlag();
        #endregion
    }
}
