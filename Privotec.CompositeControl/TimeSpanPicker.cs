using System;
using System.Globalization;
using System.Windows.Controls;

namespace Privotec.CompositeControl
{
    /// <summary>
    /// A time of day typed as HH:mm:ss. Text that is no time reads as the last valid one and is
    /// put back when the box loses focus.
    /// </summary>
    public class TimeSpanPicker : TextBox
    {
        private TimeSpan timeSpan;

        public TimeSpanPicker()
        {
            TimeSpan = TimeSpan.Zero;
            LostFocus += (s, e) => Text = Format(TimeSpan);
            TextChanged += (s, e) =>
            {
                var before = timeSpan;
                if (TimeSpan != before)
                {
                    TimeChanged?.Invoke(timeSpan);
                }
            };
        }

        /// <summary>Raised with the new time when the box comes to hold another valid time.</summary>
        public event Action<TimeSpan> TimeChanged;

        public int Hour => TimeSpan.Hours;

        public int Minute => TimeSpan.Minutes;

        public int Second => TimeSpan.Seconds;

        public TimeSpan TimeSpan
        {
            get => TimeSpan.TryParseExact(Text, @"hh\:mm\:ss", CultureInfo.InvariantCulture, out var typed) ? timeSpan = typed : timeSpan;
            set
            {
                timeSpan = value;
                Text = Format(value);
            }
        }

        private static string Format(TimeSpan value) => value.ToString(@"hh\:mm\:ss", CultureInfo.InvariantCulture);
    }
}
