/*
 * A drawable item that exposes its WPF DrawingVisual, with DoPlot to draw it.
 */
using System.Windows;
using System.Windows.Media;
using Drawing.Abstraction.Interface;

namespace Drawing.Abstraction.Interface
{
    /// <summary>
    /// 曲线类
    /// </summary>
    public interface IPaintDrawingVisual
    {
        void DoPlot();
        DrawingVisual AsDrawingVisual();
    }
}
