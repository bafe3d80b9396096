/*
 * A profit/loss ratio tool for a long position. It reports IsLong as true to its base. Its look,
 * percentage mode and level configs come from the saved BullProfitLoss defaults.
 */
using System.Windows;
using Privotec.DrawLineTool.Model;

namespace Privotec.DrawLineTool.Graphics
{
    /// <summary>
    /// The bull profit/loss range: its target lies above the entry.
    /// </summary>
    public class GraphicsBullProfitLossLine : GraphicsProfitLossbase
    {
        public override int ID { get; } = (int)ToolType.BullProfitLine;

        public override string Name { get; } = "多头盈亏比例线";

        protected override bool IsLong => true;

        public GraphicsBullProfitLossLine() : this(new Point(), new Point()) { }

        public GraphicsBullProfitLossLine(Point entry, Point end) : base(entry, end)
        {
            var entryDefaults = NewLinePropertyManger.NewDrawlineDefaultProperty.BullProfitLoss;
            GraphicsDefaults.Apply(this, entryDefaults);
            IsPercentageMode = entryDefaults.IsPercentageMode;
            SetDefaultValue(entryDefaults.LinePropertyConfigs, new BullProfitLossLine());
        }

        /// <summary>
        /// This reads no saved defaults; it takes the levels of a freshly initialized
        /// BullProfitLossLine model.
        /// </summary>
        public override void ResetDefaultValue()
        {
            var model = new BullProfitLossLine();
            model.InitLinePropertyConfigs();
            SetDefaultValue(model.LinePropertyConfigs);
        }
    }
}
