using System;
using System.ComponentModel;
using System.Windows;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// The scroll state of a monitor grid that shows one page of rows at a time, bound to its
    /// scroll bar: maximum is the number of rows, viewport_size the rows on a page, value the first
    /// row shown, kept within [0, actual_maximum] (the first row of the last page). The bar shows
    /// only while there is more than one page.
    /// </summary>
    public class MonitorScrollBarManger : INotifyPropertyChanged
    {
        private double _maximum;
        private double _viewportSize;
        private double _value;

        public event PropertyChangedEventHandler PropertyChanged;

        public double maximum
        {
            get => _maximum;
            set
            {
                _maximum = Math.Max(0, value);
                Changed(nameof(maximum));
                Clamp();
            }
        }

        public double viewport_size
        {
            get => _viewportSize;
            set
            {
                _viewportSize = Math.Max(0, value);
                Changed(nameof(viewport_size));
                Clamp();
            }
        }

        public double value
        {
            get => _value;
            set
            {
                var clamped = Math.Max(0, Math.Min(actual_maximum, value));
                if (clamped == _value) return;
                _value = clamped;
                Changed(nameof(value));
            }
        }

        public double actual_maximum => Math.Max(0, _maximum - _viewportSize);

        public Visibility visibility => actual_maximum > 0 ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Scrolls up by the given rows.
        /// </summary>
        public void prior(int rows) => value = _value - rows;

        /// <summary>
        /// Scrolls down by the given rows.
        /// </summary>
        public void next(int rows) => value = _value + rows;

        private void Clamp()
        {
            Changed(nameof(actual_maximum));
            Changed(nameof(visibility));
            value = _value;
        }

        private void Changed(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
