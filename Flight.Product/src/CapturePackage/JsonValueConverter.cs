/*
 * One-way WPF converter that reads a value by calling, through reflection, the parameterless
 * public method named in ConverterParameter on the bound object. It returns null when the value,
 * the name or the method is missing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
namespace Flight.Product.CapturePackage
{
    public sealed class JsonValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            var method = parameter as string;
            if (value == null || method == null)
                return null;

            var methodInfo = value.GetType().GetMethod(method, new Type[0]);
            if (methodInfo == null)
                return null;

            return methodInfo.Invoke(value, new object[0]);
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Converting back is not supported, so the converter suits OneWay bindings only.
            throw new NotSupportedException(GetType().Name + " can only be used for one way conversion.");
        }
    }
}
