using System.Windows;

namespace Privotec.Interface
{
    /// <summary>
    /// Layout of one chart, with axes, title, tag column and the plot in the middle.
    /// </summary>
    public interface IPlotArea
    {
        /// <summary>
        /// IPlotArea内，左侧Y轴标签栏的宽度
        /// </summary>
        double LeftAxisWidth
        {
            get;
            set;
        }

        /// <summary>
        /// IPlotArea内，右侧Y轴标签栏的宽度
        /// </summary>
        double RightAxisWidth
        {
            get;
            set;
        }

        /// <summary>
        /// IPlotArea内，右侧tag栏的宽度
        /// </summary>
        double RightTagWidth
        {
            get;
            set;
        }

        /// <summary>
        /// IPlotArea内标题栏的高度
        /// </summary>
        double TitleBarHeight
        {
            get;
            set;
        }

        /// <summary>
        /// IPlotArea内X轴 的高度
        /// </summary>
        double BottomHeight
        {
            get;
            set;
        }
        /// <summary>
        /// IPlotArea内收益率标签 距离顶部的间隔高度
        /// </summary>
        double TopInterval
        {
            get;
            set;
        }


        /// <summary>
        /// Example: a 500 high parent with title 20 and bottom 30 leaves a plot of 450 tall.
        /// </summary>
        double PlotAreaHeight
        {
            get;
        }

        double PlotAreaWidth
        {
            get;
        }

        /// <summary>
        /// Check this before drawing, because a parent that is too small leaves nothing to plot.
        /// </summary>
        bool IsValid();

        /// <summary>
        /// Set the parent size first; the area getters are derived from it.
        /// </summary>
        void SetParentSize(Size size);

        /// <summary>
        /// 顶部标题栏的区域
        /// </summary>
        Rect GetTitleBarArea();

        /// <summary>
        /// 左侧Y轴标签区域
        /// </summary>
        Rect GetLeftYAxisArea();

        /// <summary>
        /// 右侧Y轴标签区域
        /// </summary>
        Rect GetRightYAxisArea();

        /// <summary>
        /// 底部X轴标签区域
        /// </summary>
        Rect GetXAxisArea();
        /// <summary>
        /// 中间绘图区域
        /// </summary>
        Rect GetPlotArea();

        /// <summary>
        /// 右侧tag区域
        /// </summary>
        Rect GetRightTagArea();

        /// <summary>
        /// 获取中间绘图区域  +  右侧tag区域
        /// </summary>
        Rect GetPlotAndRightTagArea();
    }
}
