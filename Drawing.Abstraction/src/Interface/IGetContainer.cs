/*
 * Bundles the master chart, the crosshair controller and the WPF grid, handed to a component
 * through IChartFunction.Containers.
 */
using System.Windows.Controls;

namespace Drawing.Abstraction.Interface
{
    public interface IGetContainer
    {
        IChartContainer MasterChart { get; set; }
        ICrossLineController CrossLineController { get; set; }
        Grid ChartGrid { get; set; }
        
    }
}
