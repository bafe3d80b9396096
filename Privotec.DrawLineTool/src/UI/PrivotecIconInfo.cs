/*
 * Plain holder of resource key strings for an icon's geometry, fill and hover fill.
 */
namespace Privotec.DrawLineTool.UI
{
    public class PrivotecIconInfo
    {
        public string GeometryKey;
        public string FillResouceKey;
        public string HoverFillResourceKey;
    }
}
