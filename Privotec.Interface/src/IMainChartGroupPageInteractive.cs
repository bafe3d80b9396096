/*
 * Defines how a page drives a main chart group. The page reads which of the trend, candle and tick
 * views are visible, switches period, page and main indicator, and adds candle functions. Events
 * report full-screen toggles, left and right collapse, F10 page visibility, and changes in trend
 * or candle visibility.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using Flight.Base;


namespace Privotec.Interface
{
    public interface IMainChartGroupPageInteractive
    {
        ChartGroupBusType ChartGroupType { get; set; }

        bool IsTrendVisible { get; }

        bool IsCandleVisible { get; }

        bool IsTickVisible { get; }

        event Action<bool> HandleFullScreenEvent;

        event Action LeftCollassed;

        event Action RightCollassed;

        event Action<System.Windows.Visibility> F10PageVisibleChanged;

        event DependencyPropertyChangedEventHandler TrendIsVisibleChanged;

        event DependencyPropertyChangedEventHandler CandleIsVisibleChanged;

        void ChangePeriodAndButton(Privotec.Core.Period period);

        /// <summary>
        /// Returns a bool that the caller can check after asking to switch to the page for a code.
        /// </summary>
        bool ChangePage(string code);

        void SetFloatwindowDockgrid(Grid grid);

        /// <summary>
        /// Both parameters are optional, so InitView() means an empty page name with the tick view
        /// off.
        /// </summary>
        void InitView(string pageName = "", bool tickEnable = false);

        Privotec.Core.Period GetCurrentPeriod();

        string GetSelectedMainDicator();

        void AddCandleFunction(IChartFunction chartFunction);

        void SetZoomIndexMemoryType(ZoomIndexMemoryTypes memoryType);

        IDiyContainerGettable DiyContainer
        {
            get;
            set;
        }
    }
}
