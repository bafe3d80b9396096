
namespace Privotec.Interface
{
    public interface IChartContainer
    {
        /// <summary>
        /// 坐标轴&&&&&&&&&&&&&&&&&&
        /// </summary>
        /// <param name="visual"></param>
        /// <param name="visualType"></param>
        /// <param name="visualLevelType"></param>
        /// <param name="curd"></param>
        void AdjustVisuals(IPaintDrawingVisual visual, VisualType visualType, VisualLevelType visualLevelType, CurdType curd);

        IPlotArea GetPlotAreaData();
        IElementMask GetElementMask();
        /// <summary>
        /// Check this before adding a visual so it is not added twice.
        /// </summary>
        bool IsContainsVisual(IPaintDrawingVisual visual);
    }
}
