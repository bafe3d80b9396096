// Stand-in part of the chart engine: the chart's layout, a plot rectangle inside the chart's size
// less the price axis on the right, the title bar on top and the time strip at the bottom.
using System.Windows;
using Drawing.Abstraction.Interface;

namespace ChartEngine
{
    public class PlotArea : IPlotArea
    {
        private Size _size;

        public double LeftAxisWidth { get; set; }

        public double RightAxisWidth { get; set; } = 60;

        public double RightTagWidth { get; set; }

        public double TitleBarHeight { get; set; } = 20;

        public double BottomHeight { get; set; } = 20;

        public double TopInterval { get; set; } = 10;

        public double PlotAreaHeight => Math.Max(0, _size.Height - TitleBarHeight - TopInterval - BottomHeight);

        public double PlotAreaWidth => Math.Max(0, _size.Width - LeftAxisWidth - RightAxisWidth - RightTagWidth);

        public bool IsValid() => PlotAreaWidth > 0 && PlotAreaHeight > 0;

        public void SetParentSize(Size size) => _size = size;

        public Rect GetTitleBarArea() => new Rect(0, 0, _size.Width, TitleBarHeight);

        public Rect GetLeftYAxisArea() => new Rect(0, TitleBarHeight, LeftAxisWidth, TopInterval + PlotAreaHeight);

        public Rect GetRightYAxisArea() => new Rect(LeftAxisWidth + PlotAreaWidth, TitleBarHeight, RightAxisWidth, TopInterval + PlotAreaHeight);

        public Rect GetXAxisArea() => new Rect(LeftAxisWidth, TitleBarHeight + TopInterval + PlotAreaHeight, PlotAreaWidth, BottomHeight);

        public Rect GetPlotArea() => new Rect(LeftAxisWidth, TitleBarHeight + TopInterval, PlotAreaWidth, PlotAreaHeight);

        public Rect GetRightTagArea() => new Rect(LeftAxisWidth + PlotAreaWidth + RightAxisWidth, TitleBarHeight, RightTagWidth, TopInterval + PlotAreaHeight);

        public Rect GetPlotAndRightTagArea() => Rect.Union(GetPlotArea(), GetRightTagArea());
    }
}
