using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Privotec.UI;

namespace Privotec.CompositeControl
{
    /// <summary>
    /// The login progress line: Processing runs the bar through its stages (width reached, in
    /// milliseconds), Completed fills the rest of the width, Reset empties it.
    /// </summary>
    public class LoadingProcess : UserControl
    {
        private readonly Rectangle bar;

        /// <param name="thickness">the height of the line</param>
        public LoadingProcess(double thickness)
        {
            Height = thickness;
            bar = new Rectangle { HorizontalAlignment = HorizontalAlignment.Left, Width = 0 };
            bar.SetResourceReference(Shape.FillProperty, BrushKeys.L4);
            Content = bar;
        }

        public void Processing(Dictionary<double, double> stages)
        {
            var animation = new DoubleAnimationUsingKeyFrames();
            var time = TimeSpan.Zero;
            foreach (var stage in stages.OrderBy(s => s.Key))
            {
                time += TimeSpan.FromMilliseconds(stage.Value);
                animation.KeyFrames.Add(new LinearDoubleKeyFrame(stage.Key, KeyTime.FromTimeSpan(time)));
            }
            bar.BeginAnimation(WidthProperty, animation);
        }

        public void Completed(double milliseconds)
        {
            var full = ActualWidth > 0 ? ActualWidth : bar.ActualWidth;
            bar.BeginAnimation(WidthProperty, new DoubleAnimation(full, TimeSpan.FromMilliseconds(milliseconds)));
        }

        public void Reset()
        {
            bar.BeginAnimation(WidthProperty, null);
            bar.Width = 0;
        }
    }
}
