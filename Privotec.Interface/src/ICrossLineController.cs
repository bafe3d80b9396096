/*
 * Controls a chart's crosshair: a mask element that can be collapsed or shown, calls that show and
 * hide the lines, slider texts, relocation against a plot area, the current point and time, and a
 * brush shadow between two points that can be enabled or disabled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Privotec.Interface
{
    public interface ICrossLineController
    {
        UIElement GetMask();

        double CrossLineMouseX { get; set; }

        bool CorssLineIsShow { get; }

        System.DateTime CurrentDateTime { get; set; }

        void CollapsedMask();

        void ShowMask();

        void HideLines();

        void ShowLines();

        void HideCorssLines();

        void ReSetSliderContent(string left, string right, string bottom);

        void ReSetLocation(Point point, IPlotArea plotArea,bool hideSliderY=false);

        void ReSetCrosshairsStyle();

        Point GetCurrentPoint();

        void RefreshShadow(Point startPoint, Point endPoint, Brush brush);

        void SetShadowEnable(bool enable);

        void SetAllowHideSlider();
    }
}
