using System.Windows;

namespace Privotec.CompositeControl
{
    /// <summary>
    /// A layout container was resized by one of its grips: which container, and which edges moved.
    /// </summary>
    public class ThumbResizeRoutedEventArgs : RoutedEventArgs
    {
        public ThumbResizeRoutedEventArgs(DiyWidgetContainer container, DragDirection direction)
        {
            ResizeContainer = container;
            DragDirection = direction;
        }

        public DiyWidgetContainer ResizeContainer { get; }

        public DragDirection DragDirection { get; }
    }
}
