using System.Collections.Generic;
using System.Windows;

namespace GalvoLin.Abstractions
{
    /// <summary>
    /// 由<see cref="ChartedVisual"/>构成的图表组件
    /// </summary>
    public interface IChartComponentizable
    {
        /// <summary>
        /// 获取图表上的数据存储对象
        /// </summary>
        public List<SeriesVisual> SeriesCollection { get; }
        /// <summary>
        /// 获取坐标轴集合
        /// </summary>
        /// <remarks>在加入新的图层的时候，要调整图层的坐标轴值</remarks>
        public List<AxisVisual> AxisYCollection { get; }
        /// <summary>
        /// 获取横坐标标集合
        /// </summary>
        /// <remarks>在加入新的图层的时候，要调整图层的坐标轴值</remarks>
        public List<AxisVisual> AxisXCollection { get; }
        /// <summary>
        /// 数据集合发生变化时发生
        /// </summary>
        public event VisualChangedHandler SeriesChanged;
    }

    /// <summary>
    /// 图表显示部分的布局
    /// </summary>
    public interface ILocatable
    {
        /// <summary>
        /// PlotArea is read-only, while Offset can be set by callers.
        /// </summary>
        public Rect PlotArea { get; }
        public Vector Offset { get; set; }
    }

    /// <summary>
    /// Switches drawing on or off, and Clear empties the visual's content.
    /// </summary>
    public interface IVisualControllable
    {
        bool IsVisualEnable { get; set; }

        void Clear();
    }
}
