/*
 * A drawing tool for an eight-wave line. It gives the tool its id and display name, hands a wave
 * count of 8 to its wave-line base, and applies the saved Lang8Line defaults when it is built.
 */
using System.Windows;
using Privotec.DrawLineTool.Model;

namespace Privotec.DrawLineTool.Graphics
{
    public class Graphics8LangLine : GraphicsWaveLineBase
    {
        public override int ID { get; } = (int)ToolType.Lang8Line;

        public override string Name { get; } = "8浪线";

        protected override int WaveCount => 8;

        /// <summary>
        /// With no arguments, both points start at the origin (0, 0).
        /// </summary>
        public Graphics8LangLine() : this(new Point(), new Point()) { }

        public Graphics8LangLine(Point start, Point end) : base(start, end)
        {
            GraphicsDefaults.Apply(this, NewLinePropertyManger.NewDrawlineDefaultProperty.Lang8Line);
        }
    }
}
