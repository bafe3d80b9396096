using System.Collections.Generic;

namespace GalvoLin
{
    /// <summary>
    /// A chart's parts: which X and Y axis each series (by Id) is placed on.
    /// </summary>
    public class ChartAssembly
    {
        private readonly Dictionary<int, AxisVisual> axesX = new Dictionary<int, AxisVisual>();
        private readonly Dictionary<int, AxisVisual> axesY = new Dictionary<int, AxisVisual>();

        /// <summary>
        /// Places the series on its axes and makes it part of this chart.
        /// </summary>
        public void Map(SeriesVisual series, AxisVisual axisX, AxisVisual axisY)
        {
            series.Assembly = this;
            axesX[series.Id] = axisX;
            axesY[series.Id] = axisY;
        }

        public AxisVisual FindXById(int id) => axesX.TryGetValue(id, out var axis) ? axis : null;

        public AxisVisual FindYById(int id) => axesY.TryGetValue(id, out var axis) ? axis : null;

        /// <summary>
        /// The Y axis the series is mapped to.
        /// </summary>
        public AxisVisual GetMappingAxisY(int id) => FindYById(id);
    }
}
