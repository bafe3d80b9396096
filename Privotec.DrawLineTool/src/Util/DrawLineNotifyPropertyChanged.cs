/*
 * Base class for bindable objects: setters call OnPropertyChanged to store a new value and raise
 * PropertyChanged only when the value really changes.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Privotec.DrawLineTool.Util
{
    public class DrawLineNotifyPropertyChanged:INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged<T>(T value, ref T result, [CallerMemberName] string propertyName = null)
        {
            // object.Equals covers nulls, so assigning an equal value raises no event.
            if (!object.Equals(result, value))
            {
                result = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName.ToString()));
                }
            }
        }
    }
}
