/*
 * Carries the indicator key sets for the trend and tick deputy charts, and the ComponentType menu
 * lists for the trend, candle and tick deputy charts.
 */
using System.Collections.Generic;

namespace Privotec.Interface
{
    /// <summary>
    /// There is no candle indicator set here, only a candle function list. Trend and tick each have
    /// both an indicator set and a function list.
    /// </summary>
    public interface IMainChartGroupParamter
    {
        /// <summary>
        /// 要显示在分时副图里的指标
        /// </summary>
        HashSet<string> TrendIndicator
        {
            get;set;
        }

        /// <summary>
        /// 要显示在分笔副图里的指标
        /// </summary>
        HashSet<string> TickIndicator
        {
            get; set;
        }

        /// <summary>
        /// 分时副图要显示的更多功能指标下菜单项
        /// </summary>
        List<ComponentType> TrendFuncList
        {
            get; set;
        }

        /// <summary>
        /// K线副图要显示的更多功能指标下菜单项
        /// </summary>
        List<ComponentType> CandleFuncList
        {
            get; set;
        }

        /// <summary>
        /// 分笔副图要显示的更多功能指标下菜单项
        /// </summary>
        List<ComponentType> TickFuncList
        {
            get; set;
        }
    }
}
