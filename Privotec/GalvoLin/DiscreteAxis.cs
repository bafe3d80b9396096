using System;
using System.Collections.Generic;
using System.Linq;
using GalvoLin.Abstractions;

namespace GalvoLin
{
    /// <summary>
    /// An axis made of separate sections (sessions, price bands) laid end to end with the gaps
    /// between them left out. Where a value falls inside its section is the subclass's rule
    /// (IntervalPositioning).
    /// </summary>
    public abstract class DiscreteAxis : AxisVisual<IVariable>
    {
        protected DiscreteAxis(AxisPosition position) : base(position)
        {
        }

        /// <summary>
        /// The sections in axis order.
        /// </summary>
        public List<ValueSection> Sections { get; } = new List<ValueSection>();

        /// <summary>
        /// How the axis's labels format its values (null: the value's own text).
        /// </summary>
        public abstract IFormatProvider FormatProvider { get; }

        /// <summary>
        /// The position (0 to 1 along the axis) of a value, moved by step units, inside the given
        /// section; NaN when it falls outside.
        /// </summary>
        public abstract double IntervalPositioning(ValueSection section, IVariable variable, int step);

        /// <summary>
        /// The sections the axis lays out, the gaps between them excepted; the given section is
        /// among them when it belongs to the axis.
        /// </summary>
        public List<ValueSection> GetSectionsExcept(ValueSection section)
        {
            return Sections.Where(s => s.Left.CompareTo(s.Right) <= 0).ToList();
        }

        public override double GetPosition(IVariable value)
        {
            var section = Sections.LastOrDefault(s => s.Contains(value));
            return section == null ? double.NaN : IntervalPositioning(section, value, 0);
        }
    }
}
