/*
 * Common data source a chart component queries whatever the chart kind: the X-axis handler, the Y
 * axis as a NumericAxis, slider text formatting and extension field data.
 */
using System;
using System.Collections.Generic;
using Privotec.Core;

namespace Drawing.Abstraction.Interface
{
     /// <summary>
    /// 扩展数据的接口
    /// </summary>
    public interface IBaseOuterDataProvider
    {
        IXAxisHandler XAxisDataHandler { get; }
        NumericAxis GetYAxis();
        double AddCrossLineToCenter(double MouseX);
        string ConvertXSliderFormmat(DateTime date);
        bool IsUseCacheMode { get; }

        /// <summary>
        /// 获取指标扩展数据
        /// </summary>
        /// <returns></returns>
        Dictionary<QuoteField, object> GetComponentExtFieldData();
    }
}
