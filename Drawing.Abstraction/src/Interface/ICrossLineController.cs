/*
 * Controls the crosshair overlay: the mask element it uses, showing and hiding the lines, the
 * left, right and bottom slider labels, its position inside a plot area, and a shaded region
 * between two points.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Drawing.Abstraction.Interface;

namespace Drawing.Abstraction.Interface
{
    public interface ICrossLineController
    {
        DateTime CurrentDateTime { get; set; }
        UIElement GetMask();
        void CollapsedMask();
        void ShowMask();
        double CrossLineMouseX { get; set; }
        void HideLines();
        void ShowLines();
        void HideCorssLines();
        void ReSetSliderContent(string left, string right, string bottom);
        void ReSetLocation(System.Windows.Point point, IPlotArea plotArea, bool hideSliderY = false);
        void ReSetCrosshairsStyle();
        System.Windows.Point GetCurrentPoint();
        void RefreshShadow(System.Windows.Point startPoint, System.Windows.Point endPoint, Brush brush);
        void SetShadowEnable(bool enable);
        bool CorssLineIsShow { get; }
        void SetAllowHideSlider();
    }

}
