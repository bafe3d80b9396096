using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// A PrivotecTabControl whose header row also holds an element on the left of the tab headers
    /// (LeftSettingCtrlContent), and which reports the width the header row leaves for the right
    /// settings (RightLeftSize, RightWidthChanged).
    /// </summary>
    public class DragTabControl : PrivotecTabControl
    {
        private readonly ContentPresenter leftContent = new ContentPresenter();
        private readonly TabPanel headers;
        private double rightLeftSize;
        private bool isLeftAdpter = true;

        public DragTabControl()
        {
            DockPanel.SetDock(leftContent, Dock.Left);
            var headerRow = (DockPanel)Template.FindName("PART_HeaderRow", this);
            headerRow.Children.Insert(0, leftContent);
            headers = (TabPanel)Template.FindName("PART_Headers", this);
            HeaderBorder.SizeChanged += (s, e) => UpdateRightLeftSize();
            headers.SizeChanged += (s, e) => UpdateRightLeftSize();
            leftContent.SizeChanged += (s, e) => UpdateRightLeftSize();
        }

        /// <summary>
        /// Raised with the old and new RightLeftSize.
        /// </summary>
        public event Action<double, double> RightWidthChanged;

        /// <summary>
        /// Whether the left element sits before the tab headers (true) or after them.
        /// </summary>
        public bool IsLeftAdpter
        {
            get => isLeftAdpter;
            set
            {
                isLeftAdpter = value;
                var row = (DockPanel)leftContent.Parent;
                row.Children.Remove(leftContent);
                row.Children.Insert(value ? 0 : row.Children.Count - 1, leftContent);
            }
        }

        public FrameworkElement LeftSettingCtrlContent
        {
            get => leftContent.Content as FrameworkElement;
            set => leftContent.Content = value;
        }

        /// <summary>
        /// The width of the header row left beside the tab headers and the left element.
        /// </summary>
        public double RightLeftSize => rightLeftSize;

        private void UpdateRightLeftSize()
        {
            var size = Math.Max(0, HeaderBorder.ActualWidth - headers.ActualWidth - leftContent.ActualWidth);
            if (size != rightLeftSize)
            {
                var old = rightLeftSize;
                rightLeftSize = size;
                RightWidthChanged?.Invoke(old, size);
            }
        }
    }
}
