/*
 * Surface a chart exposes to its components: the plot area geometry, the element mask, and
 * AdjustVisuals, which adds or removes a drawing visual on a given layer according to the
 * CurdType.
 */
using Drawing.Abstraction.Interface;
using Privotec.Core;

namespace Drawing.Abstraction.Interface
{
    public enum ChartAction
    {
        UpdateCrossline,
        UpdateSeries
    }
   
    /// <summary>
    /// 功能组件和图表只对这些暴露接口-2016-08-4
    /// </summary>
    public interface IChartContainer
    {
        /// <summary>
        /// 用于绘制区域获取
        /// </summary>
        /// <returns></returns>
        IPlotArea GetPlotAreaData();

        void AdjustVisuals(IPaintDrawingVisual visual, VisualType visualType, VisualLevelType visualLevelType, CurdType curd); //用于绘制主体

        /// <summary>
        /// 获取ElementMask
        /// </summary>
        /// <returns></returns>
        IElementMask GetElementMask();

    }
}
