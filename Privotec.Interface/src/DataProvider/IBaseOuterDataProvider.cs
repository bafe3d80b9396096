/*
 * Contract through which a chart component pulls base data from its outer data layer. It provides
 * an X-axis handler and a numeric Y axis for coordinate conversion, a crosshair position helper,
 * slider date formatting, a cache-mode flag and a dictionary of extension fields keyed by
 * QuoteField.
 */
using System;
using System.Collections.Generic;

using Privotec.Core;
using Privotec.UI;
using Privotec.Interface.Axis;

namespace Privotec.Interface.DataProvider
{
    /// <summary>
    /// UI基础数据接口
    /// 炒股需求5.0附注：最新价焦点刷新逻辑要求：
    /// IsUseCacheMode为true的话，则不断的判断当前最新价是否改变
    /// IsUseCacheMode为false的话，则需监听GetUpdatePrice事件，该事件是由UI驱动数据层的刷新价格逻辑去触发的
    /// </summary>
    public interface IBaseOuterDataProvider
    {
        IXAxisHandler XAxisDataHandler { get; }

        NumericAxis GetYAxis();

        double AddCrossLineToCenter(double MouseX);

        string ConvertXSliderFormmat(DateTime date);

        bool IsUseCacheMode { get; }

        /// <summary>
        /// 返回整个应用系统中需要用到的扩展数据 注意，此函数会自动区分期货和股票两种数据并返回别名
        /// </summary>
        /// <returns></returns>
        Dictionary<QuoteField, object> GetComponentExtFieldData();
    }
}
