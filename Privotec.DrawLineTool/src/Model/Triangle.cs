/*
 * Default settings for a triangle drawing: line brush, thickness, opacity and dash type, plus a
 * background that uses the same brush key at 0.15 opacity and is visible by default.
 */
using Privotec.DrawLineTool.UI;

namespace Privotec.DrawLineTool.Model
{
    public class Triangle
    {
        public bool PropertyApplyNewLine { get; set; } = true;
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;
        public double LineThickness { get; set; } = 1;
        public double LineOpacity { get; set; } = 1;
        public int DashLineType { get; set; }
        public string BackgroundBrushKey { get; set; } = BrushKeys.Yellow6;
        public double BackgroundOpacity { get; set; } = 0.15;
        public bool BackgroundVisible { get; set; } = true;
        public bool IsShowTextMark { get; set; } = true;
    }
}
