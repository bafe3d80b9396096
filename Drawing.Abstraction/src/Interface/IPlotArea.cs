/*
 * Layout of a chart: widths and heights for the axes, tag column, title bar and bottom strip, the
 * resulting plot size, and a rectangle for each region, with SetParentSize supplying the overall
 * size.
 */
using System.Windows;

namespace Drawing.Abstraction.Interface
{
    public interface IPlotArea
    {
        double LeftAxisWidth { get; set; }

        double RightAxisWidth { get; set; }

        double RightTagWidth { get; set; }

        double TitleBarHeight { get; set; }

        double BottomHeight { get; set; }

        double TopInterval { get; set; }

        double PlotAreaHeight { get; }

        double PlotAreaWidth { get; }

        bool IsValid();

        void SetParentSize(Size size);
        Rect GetTitleBarArea();//title区域
        Rect GetLeftYAxisArea();
        Rect GetRightYAxisArea();
        Rect GetXAxisArea();
        Rect GetPlotArea();//plot和边框区域
        Rect GetRightTagArea();
        Rect GetPlotAndRightTagArea();
    }
}
