/*
 * Settings models for drawing line types: two profit-loss lines that carry per-scale configs
 * through MultiScaleLineBase, and a flag channel with a filled background. Each property
 * initializer holds the default look of a new drawing. The profit-loss classes fill their
 * per-scale configs by copying the matching section of
 * NewLinePropertyManger.DrawlineDefaultProperty.
 */
using Privotec.DrawLineTool.UI;
using System;
using System.Linq;

namespace Privotec.DrawLineTool.Model
{
    public class BullProfitLossLine : MultiScaleLineBase
    {
        /// <summary>
        /// The new modifier hides the base member, so code that reads through a MultiScaleLineBase
        /// reference sees the base property, not this one.
        /// </summary>
        public new bool PropertyApplyNewLine { get; set; } = true;
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;
        public double LineThickness { get; set; } = 1;
        public double LineOpacity { get; set; } = 1;
        public int DashLineType { get; set; }
        public bool IsExtendLeftLine { get; set; }
        public bool IsExtendRightLine { get; set; }
        public bool IsPercentageMode { get; set; }
        public bool IsShowTextMark { get; set; } = true;

        public override void InitLinePropertyConfigs()
        {
            // Clearing first means repeated calls replace the list rather than append duplicates.
            // Each default config is copied into a new LinePropertyConfig in the same order, so
            // later edits to this line's configs leave the default objects untouched.
            LinePropertyConfigs.Clear();
            foreach (var config in NewLinePropertyManger.DrawlineDefaultProperty.BullProfitLoss.LinePropertyConfigs)
            {
                LinePropertyConfigs.Add(new LinePropertyConfig
                {
                    Index = config.Index,
                    IsChecked = config.IsChecked,
                    Scale = config.Scale,
                    Brushkey = config.Brushkey,
                    Opacity = config.Opacity,
                    Content = config.Content
                });
            }
        }
    }

    public class BearProfitLossLine : MultiScaleLineBase
    {
        public new bool PropertyApplyNewLine { get; set; } = true;
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;
        public double LineThickness { get; set; } = 1;
        public double LineOpacity { get; set; } = 1;
        public int DashLineType { get; set; }
        public bool IsExtendLeftLine { get; set; }
        public bool IsExtendRightLine { get; set; }
        public bool IsPercentageMode { get; set; }
        public bool IsShowTextMark { get; set; } = true;

        public override void InitLinePropertyConfigs()
        {
            // Same copy as the bull line, taken from the BearProfitLoss defaults.
            LinePropertyConfigs.Clear();
            foreach (var config in NewLinePropertyManger.DrawlineDefaultProperty.BearProfitLoss.LinePropertyConfigs)
            {
                LinePropertyConfigs.Add(new LinePropertyConfig
                {
                    Index = config.Index,
                    IsChecked = config.IsChecked,
                    Scale = config.Scale,
                    Brushkey = config.Brushkey,
                    Opacity = config.Opacity,
                    Content = config.Content
                });
            }
        }
    }

    /// <summary>
    /// Stand-alone settings with no scale configs. The background defaults to the same brush key as
    /// the line, at 0.15 opacity, and is visible.
    /// </summary>
    public class FlagChannelLine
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
