using System.Windows.Controls;

namespace Privotec.Sdk
{
    /// <summary>
    /// Shows a localized string (Themes/Strings.xaml, by key) in an element, following a change of
    /// language. An empty key leaves the element as it is; a key with no string shows nothing.
    /// </summary>
    public static class UiTextExtension
    {
        public static bool SetUIText(this TextBlock textBlock, string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return false;
            }
            textBlock.SetResourceReference(TextBlock.TextProperty, key);
            return true;
        }

        public static bool SetUIText(this ContentControl contentControl, string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return false;
            }
            contentControl.SetResourceReference(ContentControl.ContentProperty, key);
            return true;
        }
    }
}
