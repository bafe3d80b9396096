/*
 * Converts between three coordinates of a chart's X axis: the scale index, the DateTime at that
 * index and the mouse X position. GetScalesCount gives the number of scale points the indexes
 * refer to, and the remaining lookups find trade-date and same-date boundaries for a given time.
 */
using System;

namespace Privotec.Interface.Axis
{
    public interface IXAxisHandler
    {
        #region 坐标轴数据管理

        /// <summary>
        /// X刻度数量，一般就是统计指标的计算单位， DDE 为时间， TTM为笔
        /// </summary>
        /// <returns></returns>
        int GetScalesCount();

        DateTime GetDatetimeByMouseX(double mouseX);

        double GetMouseXByDatetime(DateTime dateTime);

        DateTime GetDatetimeByIndex(int index);

        int GetIndexByDatetime(DateTime dateTime);

        double GetMouseXByIndex(int index);

        int GetIndexByMouseX(double mouseX);

        /// <summary>
        /// isCanEqual decides whether an index whose time equals dateTime can be returned, or only
        /// one whose time is strictly later.
        /// </summary>
        int GetFirstBigerTimeIndex(DateTime dateTime, bool isCanEqual);

        int GetPreTradeDateIndex(DateTime dateTime);

        DateTime GetPreTradeDateTime(DateTime dateTime);

        int GetFuturesSameDataEnd(DateTime dateTime);

        /// <summary>
        /// 获得该日期的最后一值
        /// </summary>
        /// <param name="date_time"></param>
        /// <returns></returns>
        int GetSameDateEnd(DateTime date_time);

        #endregion
    }
}
