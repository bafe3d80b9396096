/*
 * A drawing tool for a five-wave line. It gives the tool its id and display name, hands a wave
 * count of 5 to its wave-line base, and applies the saved Lang5Line defaults when it is built.
 */
using System.Windows;
using Privotec.DrawLineTool.Model;

namespace Privotec.DrawLineTool.Graphics
{
    public class Graphics5LangLine : GraphicsWaveLineBase
    {
        public override int ID { get; } = (int)ToolType.Lang5Line;

        public override string Name { get; } = "5浪线";

        protected override int WaveCount => 5;

        /// <summary>
        /// With no arguments, both points start at the origin (0, 0).
        /// </summary>
        public Graphics5LangLine() : this(new Point(), new Point()) { }

        public Graphics5LangLine(Point start, Point end) : base(start, end)
        {
            GraphicsDefaults.Apply(this, NewLinePropertyManger.NewDrawlineDefaultProperty.Lang5Line);
        }
    }
}
