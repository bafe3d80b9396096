/*
 * Binds a border's background or border brush to a theme resource key by resource reference, so it
 * follows the resource under that key.
 */
using System.Windows.Controls;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// Theme resource keys set on a border.
    /// </summary>
    public static class BorderExtension
    {
        public static void SetBackgroundKey(this Border border, string backgroundKey)
        {
            border.SetResourceReference(Border.BackgroundProperty, backgroundKey);
        }

        public static T SetBorderBrushKey<T>(this T border, string borderBrushKey) where T : Border
        {
            border.SetResourceReference(Border.BorderBrushProperty, borderBrushKey);
            // Returned as its own type T so calls can chain.
            return border;
        }
    }
}
