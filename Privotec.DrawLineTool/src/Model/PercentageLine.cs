/*
 * Settings for a percentage line drawing. Its per-scale configs come from MultiScaleLineBase and
 * are filled from the PercentageLine defaults.
 */
using Privotec.DrawLineTool.UI;
using System;
using System.Linq;

namespace Privotec.DrawLineTool.Model
{
    public class PercentageLine : MultiScaleLineBase
    {
        public new bool PropertyApplyNewLine { get; set; } = true;
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;
        public double LineThickness { get; set; } = 1;
        public double LineOpacity { get; set; } = 1;
        public bool IsExtendLeftLine { get; set; }
        public bool IsExtendRightLine { get; set; }
        public bool IsShowTextMark { get; set; } = true;

        public override void InitLinePropertyConfigs()
        {
            // Clears the list, then copies each default config into a new object in the same
            // order. Content is not copied here, so each copy keeps LinePropertyConfig's own
            // initial Content.
            LinePropertyConfigs.Clear();
            foreach (var config in NewLinePropertyManger.DrawlineDefaultProperty.PercentageLine.LinePropertyConfigs)
            {
                LinePropertyConfigs.Add(new LinePropertyConfig
                {
                    Index = config.Index,
                    IsChecked = config.IsChecked,
                    Scale = config.Scale,
                    Brushkey = config.Brushkey,
                    Opacity = config.Opacity
                });
            }
        }
    }
}
