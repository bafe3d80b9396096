/*
 * Contract between the chart and its pluggable components, plus the event arguments passed between
 * them. NeededEvents lists the events a component wants, OnNotifyCustomizedEvent is where they
 * arrive, and NotifyHostEvent carries events the other way to the host. Every argument class
 * derives from ChartEventArgs, whose IsDone flag marks an event as already handled and whose
 * RealEventArgs holds the underlying input event.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Privotec.Core;
using Drawing.Abstraction.Interface;
using System.Windows.Media;
using System.Windows.Input;
using GalvoLin.Abstraction.Model;

namespace Drawing.Abstraction.Interface
{
    public delegate void ChartNotifyHostEventHandler(EventType type, object sender, EventArgs e);

    public interface IChartFunction
    {
        ComponentType componentType { get; }

        event ChartNotifyHostEventHandler NotifyHostEvent;
        bool IsNeedReverseNotify { get; set; }
        IOuterDataProvider DataProvider { get; set; }
        /// <summary>
        /// 图表容器接口
        /// </summary>
        IGetContainer Containers { get; set; }

        /// <summary>
        /// 组件被图表通知的事件集合
        /// </summary>
        List<EventType> NeededEvents { get; set; }

        List<QuoteField> GetQuotes(bool isOnlySubQuotes);

        /// <summary>
        /// 响应通知
        /// </summary>
        /// <param name="type"></param>
        /// <param name="e"></param>
        void OnNotifyCustomizedEvent(EventType type, EventArgs e);

        void RegistComponent();

        void RemoveComponent();
        
    }

    public class ChartEventArgs : EventArgs
    {
        // for some events, maybe don't want to handled twice
        public bool IsDone { get; set; }
        public EventArgs/*MouseEventArgs For Mouse Event*/ RealEventArgs { get; set; }
    }

    public class CursorArgs : ChartEventArgs
    {
        /// <summary>
        /// The private setter fixes the cursor once the argument is built.
        /// </summary>
        public System.Windows.Input.Cursor ChartCursor { get; private set; }
        public CursorArgs(System.Windows.Input.Cursor cursor)
        {
            ChartCursor = cursor;
        }
    }

    public class KeyResultArgs : ChartEventArgs
    {
        public ComponentType ComponentType { get; set; }

        public KeyResultArgs(ComponentType componentType)
        {
            this.ComponentType = componentType;
        }
    }

    public class SecurityChangedArgs : ChartEventArgs
    {
        public Security NewSecurity;
        public SecurityChangedArgs(Security security)
        {
            NewSecurity = security;
        }
    }

    public class IsVisibleChangedArgs : ChartEventArgs
    {
        public bool IsVisible;
        public IsVisibleChangedArgs(bool isVisible)
        {
            IsVisible = isVisible;
        }
    }

    public class DrawLineScreenShotArgs : ChartEventArgs
    {
        /// <summary>
        /// The String.Empty initialisers run before the constructor body, which then overwrites
        /// both properties with the passed values, null included.
        /// </summary>
        public string ImageSaveDir { get; set; } = String.Empty;
        public string FileName { get; set; } = String.Empty;
        public DrawLineScreenShotArgs(string saveDir, string fileName)
        {
            this.ImageSaveDir = saveDir;
            this.FileName = fileName;
        }
    }

    public class DrawLinePeriodChangedArgs : ChartEventArgs
    {
        public int PeriodID { get; set; }

        public string PeriodName { get; set; }

        public DrawLinePeriodChangedArgs(string name, int periodID)
        {
            this.PeriodName = name;
            this.PeriodID = periodID;
        }
    }

    public class IndicatorArgs : ChartEventArgs
    {
        /// <summary>
        /// Security.BadSecurity is only an initialiser; the constructor always replaces it with the
        /// passed argument.
        /// </summary>
        public Security security { get; set; } = Security.BadSecurity;
        public IndicatorArgs(string packKey, string packName, Security security)
        {
            this.PackKey = packKey;
            this.PackName = packName;
            this.security = security;
        }
        public string PackKey { get; set; }

        public string PackName { get; set; }

    }

    /// <summary>
    /// Create and Delete are aliases with the same values as Add and Remove, so a switch cannot
    /// list both names of a pair as separate cases.
    /// </summary>
    public enum CurdType
    {
        Add,
        Remove,
        Create = Add,
        Delete = Remove
    }
}
