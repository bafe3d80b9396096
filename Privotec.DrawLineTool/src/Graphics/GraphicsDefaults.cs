/*
 * Copies style settings from a defaults entry of any type onto a drawing by reflection. Each
 * listed GraphicsBase property is matched to an entry property of the same name.
 */
namespace Privotec.DrawLineTool.Graphics
{
    /// <summary>
    /// Copies the style of a defaults entry onto a new drawing: every style property the entry
    /// has (line, background, text mark, extension).
    /// </summary>
    internal static class GraphicsDefaults
    {
        private static readonly string[] StyleNames =
        {
            nameof(GraphicsBase.LineOpacity), nameof(GraphicsBase.LineThickness), nameof(GraphicsBase.DashLineType), nameof(GraphicsBase.LineBrushKey),
            nameof(GraphicsBase.BackgroundOpacity), nameof(GraphicsBase.BackgroundBrushKey), nameof(GraphicsBase.BackgroundVisible), nameof(GraphicsBase.IsShowTextMark),
            nameof(GraphicsBase.IsExtendLine), nameof(GraphicsBase.IsExtendLeftLine), nameof(GraphicsBase.IsExtendRightLine), nameof(GraphicsBase.IsExtendUpLine), nameof(GraphicsBase.IsExtendDownLine),
        };

        public static void Apply(GraphicsBase graphic, object entry)
        {
            if (entry == null)
            {
                return;
            }

            foreach (var name in StyleNames)
            {
                // A name the entry lacks, a null value, or a target without a setter is skipped,
                // and the drawing keeps its own value for that setting. A value whose type the
                // target property cannot take makes SetValue throw.
                var source = entry.GetType().GetProperty(name);
                var target = typeof(GraphicsBase).GetProperty(name);
                var value = source?.GetValue(entry);
                if (value != null && target != null && target.CanWrite)
                {
                    target.SetValue(graphic, value);
                }
            }
        }
    }
}
