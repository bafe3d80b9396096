using System.Windows.Controls;

namespace Privotec.Interface
{
    /// <summary>
    /// Shared chart parts handed to each function.
    /// </summary>
    public interface IGetContainer
    {
        /// <summary>
        /// 图容器
        /// </summary>
        IChartContainer MasterChart { get; set; }

        /// <summary>
        /// 十字光标
        /// </summary>
        ICrossLineController CrossLineController { get; set; }

        /// <summary>
        /// 容器
        /// </summary>
        Grid ChartGrid { get; set; }
    }
}
