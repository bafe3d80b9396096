/*
 * Defines the chart contract: the chart exposes itself as a WPF element, replots fully or just its
 * title, overlapped candles or main or secondary custom indicators, holds a business pack, reports
 * visibility and takes size-change subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using Privotec.Interface;

namespace Privotec.BusinessModule
{
    public interface IChart: ISecurSettable, Privotec.Interface.IChartContainer
    {
        FrameworkElement AsFrameworkElement();
        void Replot();
        IPack bussinessPack { get; set; }
        void TitleInfoReplot();
        void OverLapReplot(List<CandleVisual> visuals);
        void ReplotMainCustomIndicatorVisual();
        void ReplotViceCustomIndicatorVisual();
        bool IsVisible { get; } 

        void SubscribeChartSizeChangedEvent(Action<IChart> chartSizeChangedEvent);
        void StopSubscribeChartSizeChangedEvent(Action<IChart> chartSizeChangedEvent);
    }
}
