/*
 * Extension methods that bind a Border's border brush or background to a named resource through a
 * dynamic reference, so the value follows later changes to that resource.
 */
using System.Windows.Controls;

namespace Privotec.DrawLineTool.UI
{
    internal static class BorderExtension
    {
        internal static void SetBorderBrushKey(this Border border, string border_brush_key)
        {
            border.SetResourceReference(Border.BorderBrushProperty, border_brush_key);
        }
        
        internal static void SetBackgroundKey(this Border border, string background_key)
        {
            border.SetResourceReference(Border.BackgroundProperty, background_key);
        }


    }
}
