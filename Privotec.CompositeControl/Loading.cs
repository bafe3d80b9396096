using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace Privotec.CompositeControl
{
    /// <summary>
    /// A busy indicator: a row of dots lit one after another while the control is visible.
    /// </summary>
    public class Loading : UserControl
    {
        private readonly Ellipse[] dots;
        private readonly DispatcherTimer timer;
        private int lit;

        /// <param name="count">number of dots</param>
        /// <param name="interval">milliseconds between steps</param>
        /// <param name="spacing">space between the dots</param>
        /// <param name="size">dot diameter</param>
        public Loading(int count, int interval, double spacing, double size)
        {
            var panel = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center };
            dots = new Ellipse[count];
            for (int i = 0; i < count; i++)
            {
                dots[i] = new Ellipse { Width = size, Height = size, Margin = new Thickness(spacing / 2, 0, spacing / 2, 0), Fill = Brushes.Gray, Opacity = 0.3 };
                panel.Children.Add(dots[i]);
            }
            Content = panel;
            timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(interval) };
            timer.Tick += (s, e) =>
            {
                dots[lit].Opacity = 0.3;
                lit = (lit + 1) % dots.Length;
                dots[lit].Opacity = 1;
            };
            IsVisibleChanged += (s, e) =>
            {
                if (IsVisible && dots.Length > 0) timer.Start();
                else timer.Stop();
            };
        }
    }
}
