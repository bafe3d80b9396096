using System.Windows;
using System.Windows.Controls;

namespace Privotec.UI
{
    /// <summary>
    /// Attached property for a bound brush key: the text block's foreground follows the theme
    /// resource of that key (BrushKeys), so a row can pick its colour by key from its data.
    /// </summary>
    public static class TextBlockForegroundHelper
    {
        public static readonly DependencyProperty SourceResourceKeyProperty = DependencyProperty.RegisterAttached(
            "SourceResourceKey", typeof(string), typeof(TextBlockForegroundHelper), new PropertyMetadata(null, OnSourceResourceKeyChanged));

        private static void OnSourceResourceKeyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FrameworkElement element && e.NewValue is string key && !string.IsNullOrEmpty(key))
            {
                element.SetResourceReference(TextBlock.ForegroundProperty, key);
            }
        }
    }
}
