/*
 * Candle-chart data source that extends the base provider with conversions between mouse X, bar
 * index and bar time, and between Y value and mouse Y, plus access to the cached bar data and bar
 * geometry.
 */
using System;
using System.Collections.Generic;
using Privotec.Core;

namespace Drawing.Abstraction.Interface
{
    public interface ICandleOuterDataProvider : IBaseOuterDataProvider
    {
        CandleLineDataSet GetCandleSeriesData();
        
        /// <summary>
        /// 根据鼠标位置获取日期时间
        /// </summary>
        /// <param name="mouseX"></param>
        /// <returns></returns>
        DateTime GetDatetimeByMouseX(double mouseX);

        /// <summary>
        /// 根据时间获取坐标x轴
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        double GetMouseXByDatetime(DateTime dateTime);

        /// <summary>
        /// 根据下标获取时间
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        DateTime GetDatetimeByIndex(int index);

        /// <summary>
        /// With these, each of mouse X, bar index and bar time can be converted into either of the
        /// other two.
        /// </summary>
        int GetIndexByDatetime(DateTime dateTime);
        double GetMouseXByIndex(int index);
        int GetIndexByMouseX(double mouseX);

        /// <summary>
        /// 根据值获取高度
        /// </summary>
        /// <param name="YValue"></param>
        /// <param name="mouseY"></param>
        /// <returns></returns>
        bool GetMouseYbyYValue(double YValue, out double mouseY);

        /// <summary>
        /// Inverse of GetMouseYbyYValue, but it returns the value directly with no bool result.
        /// </summary>
        double GetYValueByMouseY(double mouseY);

        int GetXAxisCount();
        double minPrice { get; set; }
        double maxPrice { get; set; }

        Period KlinePeriod { get; set; }

        RightArgs GetRightArgs();
        string GetDigit();

        /// <summary>
        /// 返回变换后的MouseX
        /// </summary>
        /// <param name="mouseX"></param>
        /// <returns></returns> 
        double FixPointToKLineCenter(double mouseX);

        /// <summary>
        /// Returns an unordered Dictionary, while the GetAllCandleCacheData overloads return a
        /// SortedDictionary, which enumerates in ascending time.
        /// </summary>
        Dictionary<DateTime, Dictionary<Field, FieldValue>> GetPartialCacheData(int MoreCount = 0);
        double GetOpenPriceByDateTime(DateTime dateTime);

        SortedDictionary<DateTime, Dictionary<Field, FieldValue>> GetAllCandleCacheData();

        /// <summary>
        /// The same sorted cache, also handing back beginIndex and endIndex through out parameters.
        /// </summary>
        SortedDictionary<DateTime, Dictionary<Field, FieldValue>> GetAllCandleCacheData(int moreCount, out int beginIndex, out int endIndex);

        /// <summary>
        /// Bar geometry; CandleLineDataSet carries fields with the same names, with defaults of 5
        /// and 2.
        /// </summary>
        double stickInterval { get; }
        double stickWidth { get; }

        double LeftDefaultMargin { get; set; }//左边！预留的距离

        /// <summary>
        /// 时间段
        /// </summary>
        TradeTimeSpanCollection TradeTimeSpans { get; set; }//不同市场有不同的交易时间段，不能绑定在qfuntion中
        
        KLineType KLineType { get; set; }

        /// <summary>
        /// 该市场最大显示数量
        /// </summary>
        /// <returns></returns>
        int MaxVisiableCount();
    }
}
