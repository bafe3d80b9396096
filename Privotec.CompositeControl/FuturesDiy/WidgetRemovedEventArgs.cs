using System;
using System.Windows;

namespace Privotec.CompositeControl
{
    /// <summary>
    /// A widget was closed out of a layout container.
    /// </summary>
    public class WidgetRemovedEventArgs : EventArgs
    {
        public WidgetRemovedEventArgs(FrameworkElement removedWidget)
        {
            RemovedWidget = removedWidget;
        }

        public FrameworkElement RemovedWidget { get; }
    }
}
