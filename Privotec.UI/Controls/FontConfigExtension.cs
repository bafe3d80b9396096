using System.Windows.Controls;

namespace Privotec.UI.Controls
{
    public static class FontConfigExtension
    {
        /// <summary>The theme's default font family and size, following a theme change.</summary>
        public static void SetDefaultFontConfig(this Control control)
        {
            control.SetResourceReference(Control.FontFamilyProperty, FontKeys.Family);
            control.SetResourceReference(Control.FontSizeProperty, FontKeys.Normal);
        }
    }
}
