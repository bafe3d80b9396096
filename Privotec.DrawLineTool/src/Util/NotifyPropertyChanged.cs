/*
 * Base class for bindable objects that stores a new property value and raises PropertyChanged only
 * when the value actually differs.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Privotec.DrawLineTool.Util
{
    public class NotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Pass the new value and the backing field by ref. When this is called from a setter,
        /// CallerMemberName fills in the property name, and Object.Equals handles null on either
        /// side.
        /// </summary>
        protected void OnPropertyChanged<T>(T value, ref T result, [CallerMemberName]string propertyName = null)
        {
            if (!Object.Equals(result, value))
            {
                result = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName.ToString()));
            }
        }
    }
}
