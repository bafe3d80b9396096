using System;
using System.Collections.Concurrent;
using System.Windows.Media.Animation;

namespace Privotec.UI
{
    /// <summary>
    /// Animations of a value from one number to another over a time: a shared, frozen one per
    /// (from, to, time) when cached, else a new one a caller may attach handlers to.
    /// </summary>
    public static class AnimationCacheHelper
    {
        private static readonly ConcurrentDictionary<(double, double, int), DoubleAnimation> Cache = new ConcurrentDictionary<(double, double, int), DoubleAnimation>();

        public static DoubleAnimation GetDoubleAnimation(double from, double to, int milliseconds, bool isCache)
        {
            if (!isCache)
                return new DoubleAnimation(from, to, TimeSpan.FromMilliseconds(milliseconds));
            return Cache.GetOrAdd((from, to, milliseconds), key =>
            {
                var animation = new DoubleAnimation(from, to, TimeSpan.FromMilliseconds(milliseconds));
                animation.Freeze();
                return animation;
            });
        }
    }
}
