/*
 * A drawing tool for a three-wave line. It gives the tool its id and display name, hands a wave
 * count of 3 to its wave-line base, and applies the saved Lang3Line defaults when it is built.
 */
using System.Windows;
using Privotec.DrawLineTool.Model;

namespace Privotec.DrawLineTool.Graphics
{
    public class Graphics3LangLine : GraphicsWaveLineBase
    {
        public override int ID { get; } = (int)ToolType.Lang3Line;

        public override string Name { get; } = "3浪线";

        protected override int WaveCount => 3;

        /// <summary>
        /// With no arguments, both points start at the origin (0, 0).
        /// </summary>
        public Graphics3LangLine() : this(new Point(), new Point()) { }

        public Graphics3LangLine(Point start, Point end) : base(start, end)
        {
            GraphicsDefaults.Apply(this, NewLinePropertyManger.NewDrawlineDefaultProperty.Lang3Line);
        }
    }
}
