/*
 * Defines a drawing surface that exposes a WPF panel and applies a CurdType operation to a painted
 * visual by visual type and layer level. It also replots individual layers and reports whether it
 * already hosts a given visual.
 */
using Privotec.Interface;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Privotec.BusinessModule
{
    public interface IChartCanvas
    {
        Panel AsPanel();
        void AdjustVisuals(IPaintDrawingVisual visual, VisualType visualType, VisualLevelType visualLevelType, CurdType curd);
        void ReplotMainVisual();
        void ReplotTitleInfoVisual();
        void ReplotMainIndicatorVisual();
        void ReplotViceIndicatorVisual();

        void ReplotOverLapVisual(List<CandleVisual> visuals);

        bool IsContainsVisual(IPaintDrawingVisual visual);
    }
}
