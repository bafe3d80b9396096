/*
 * Lets a grid ask a visual to plot itself and then hand over the resulting DrawingVisual.
 */
using System.Windows.Media;

namespace Privotec.Interface
{
    /// <summary>
    /// 实现了IPaintDrawingVisual的可作为gridComponent接收作图相关参数设置并集成到SecurityGrid接受统一调度
    /// </summary>
    public interface IPaintDrawingVisual
    {
        void DoPlot();
        DrawingVisual AsDrawingVisual ();
    }
}
