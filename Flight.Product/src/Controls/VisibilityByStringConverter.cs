using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Flight.Product.Controls
{
  /// <summary>
  /// Maps a string to Visibility for bindings: an empty string gives Hidden and any other string
  /// gives Visible. A null or non-string value gives UnsetValue.
  /// </summary>
  public class VisibilityByStringConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      var str = value as string;
      if (str is null) return DependencyProperty.UnsetValue;
      return string.IsNullOrEmpty(str) ? Visibility.Hidden : Visibility.Visible;
    }

    /// <summary>
    /// The converter is one-way, so converting back always yields UnsetValue.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return DependencyProperty.UnsetValue;
    }
  }
}
