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
        }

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
