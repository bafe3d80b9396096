using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Privotec.Core;

namespace Drawing.Abstraction.Interface
{
    /// <summary>
    /// Trend-chart contract: cache access, previous-close queries and conversions between mouse
    /// position, time, index and value.
    /// </summary>
    public interface ITrendOuterDataProvider : IBaseOuterDataProvider
    {
        /// <summary>
        /// 获取走势图储存的附窗数据
        /// </summary>
        /// <returns>浮窗数据</returns>
        Dictionary<DateTime, FloatWindowDataSet> GetFloatWindowDic();

        /// <summary>
        /// 获取走势图的缓存数据(是list,不是dictionary,还需要从多传几条数据)
        /// </summary>
        /// <returns></returns>
        List<DateTime> GetAllTrendCacheData();


        /// <summary>
        /// 获取前收盘价
        /// </summary>
        /// <returns></returns>
        double GetPreCloseOrSettlement();

        /// <summary>
        /// 获取前收盘价: 因为各个接口中获取前收盘价的方法不统一,所以这个接口专门解决此问题.
        /// </summary>
        /// <returns></returns>
        double GetPreClose();

        /// <summary>
        /// 获取小数点位数
        /// </summary>
        /// <returns></returns>
        string GetDigit();


        /// <summary>
        /// 获取是否在集合竞价
        /// </summary>
        /// <returns></returns>
        bool GetAuctionState();

        /// <summary>
        /// Left without a summary; named for a global count of multiple trend charts, its meaning
        /// is not shown here.
        /// </summary>
        int GetGlobalMultipleTrendCount();

        /// <summary>
        /// 通过鼠标XY坐标获取时间日期
        /// </summary>
        /// <param name="mouseX"></param>
        /// <returns></returns>
        System.DateTime GetDatetimeByMouseX(double mouseX);

        /// <summary>
        /// 通过时间获取鼠标X坐标
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        double GetMouseXByDatetime(DateTime dateTime);

        /// <summary>
        /// 通过索引获取时间日期
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        DateTime GetDatetimeByIndex(int index);

        /// <summary>
        /// 通过时间获取索引
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        int GetIndexByDatetime(DateTime dateTime);

        /// <summary>
        /// 通过索引获取鼠标x坐标
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        double GetMouseXByIndex(int index);

        /// <summary>
        /// 通过鼠标x坐标获取索引
        /// </summary>
        /// <param name="mouseX"></param>
        /// <returns></returns>
        int GetIndexByMouseX(double mouseX);

        /// <summary>
        /// 获取当前展示的X轴点总数量
        /// </summary>
        /// <returns></returns>
        int GetXAxisCount();



        //------------------------------------------数字&坐标 关系----------------------------------------//
        bool GetMouseYbyYValue(double YValue, out double mouseY);

        /// <summary>
        /// Inverse of GetMouseYbyYValue; callers converting back and forth should expect both to
        /// use the same axis scale.
        /// </summary>
        double GetYValueByMouseY(double MouseY);

        /// <summary>
        /// Takes a DateTime and returns an int index; how the index relates to the given time is
        /// not shown here.
        /// </summary>
        int GetIndexOfContainedDatetime(System.DateTime dateTime);

        /// <summary>
        /// Returns the cached reply items as a list, unlike the time-keyed dictionaries above.
        /// </summary>
        List<TrendReplyDataItem> GetCachedTrendRepliedData();
    }
}
