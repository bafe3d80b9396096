using System.Collections.Generic;
using GalvoLin.Abstractions;

namespace GalvoLin
{
    /// <summary>
    /// A named set of a series' points that are marked alike, with the guide lines drawn from each
    /// of them (to the axes, or across the plot).
    /// </summary>
    public class DataGroup
    {
        private readonly HashSet<(IVariable, IVariable)> points = new HashSet<(IVariable, IVariable)>();

        public DataGroup(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public List<DrawPointLineType> DrawPointLineTypes { get; } = new List<DrawPointLineType>();

        public void Add(IVariable x, IVariable y) => points.Add((x, y));

        public bool Contains(IVariable x, IVariable y) => points.Contains((x, y));
    }
}
