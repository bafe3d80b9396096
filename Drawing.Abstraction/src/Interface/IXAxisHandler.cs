using System;

namespace Drawing.Abstraction.Interface
{
    /// <summary>
    /// X-axis mapping shared by chart views: converts between mouse X, scale index and time, plus
    /// trading-date lookups.
    /// </summary>
    public interface IXAxisHandler
    {
        /// <summary>
        /// 获取当前展示的X轴点总数量
        /// </summary>
        /// <returns></returns>
        int GetScalesCount();

        /// <summary>
        /// 通过鼠标XY坐标获取时间日期
        /// </summary>
        /// <param name="mouseX"></param>
        /// <returns></returns>
        DateTime GetDatetimeByMouseX(double mouseX);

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
        /// 获取【（当前索引）第一个大于给定时间】的索引
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        int GetFirstBigerTimeIndex(DateTime dateTime, bool isCanEqual);

        /// <summary>
        /// Takes a DateTime and returns the index of a trade date; the index belongs to the same
        /// scale as the index methods above.
        /// </summary>
        int GetPreTradeDateIndex(DateTime dateTime);

        /// <summary>
        /// Returns the time of a trade date for the given DateTime, as a time rather than an index.
        /// </summary>
        DateTime GetPreTradeDateTime(DateTime dateTime);


        /// <summary>
        /// Futures variant of GetSameDateEnd; it is kept as a separate method from the general one.
        /// </summary>
        int GetFuturesSameDataEnd(DateTime dateTime);

        /// <summary>
        /// Returns the index where the given time's date ends, for the general case beside the
        /// futures variant.
        /// </summary>
        int GetSameDateEnd(DateTime date_time);
    }
}
