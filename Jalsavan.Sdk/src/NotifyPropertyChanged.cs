/*
 * Base class that raises INotifyPropertyChanged events for derived bindable objects.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Jalsavan.Sdk
{
    public class NotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Stores the value and raises the event only when Object.Equals finds it different. The
        /// name defaults to the calling member when it is not passed.
        /// </summary>
        protected void OnPropertyChanged<T>(T value, ref T result, [CallerMemberName] string propertyName = null)
        {
            if (!Object.Equals(result, value))
            {
                result = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName.ToString()));
            }
        }

        public void InvokePropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName?.ToString()));
        }
    }
}
