/*
 * A profit/loss ratio tool for a short position. It reports IsLong as false to its base. Its look,
 * percentage mode and level configs come from the saved BearProfitLoss defaults.
 */
using System.Windows;
using Privotec.DrawLineTool.Model;

namespace Privotec.DrawLineTool.Graphics
{
    /// <summary>
    /// The bear profit/loss range: its target lies below the entry.
    /// </summary>
    public class GraphicsBearProfitLossLine : GraphicsProfitLossbase
    {
        public override int ID { get; } = (int)ToolType.BearProfitLine;

        public override string Name { get; } = "空头盈亏比例线";

        protected override bool IsLong => false;

        public GraphicsBearProfitLossLine() : this(new Point(), new Point()) { }

        public GraphicsBearProfitLossLine(Point entry, Point end) : base(entry, end)
        {
            var entryDefaults = NewLinePropertyManger.NewDrawlineDefaultProperty.BearProfitLoss;
            GraphicsDefaults.Apply(this, entryDefaults);
            IsPercentageMode = entryDefaults.IsPercentageMode;
            SetDefaultValue(entryDefaults.LinePropertyConfigs, new BearProfitLossLine());
        }

        /// <summary>
        /// This reads no saved defaults; it takes the levels of a freshly initialized
        /// BearProfitLossLine model.
        /// </summary>
        public override void ResetDefaultValue()
        {
            var model = new BearProfitLossLine();
            model.InitLinePropertyConfigs();
            SetDefaultValue(model.LinePropertyConfigs);
        }
    }
}
