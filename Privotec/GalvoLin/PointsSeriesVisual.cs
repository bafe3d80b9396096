using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace GalvoLin
{
    /// <summary>
    /// A series drawn from located points (Croods), which may belong to named groups; Color picks
    /// a point's brush from the groups it is in.
    /// </summary>
    public abstract class PointsSeriesVisual : SeriesVisual
    {
        public List<Crood> Croods { get; set; } = new List<Crood>();

        public Dictionary<string, DataGroup> Groups { get; } = new Dictionary<string, DataGroup>();

        public virtual Func<Dictionary<string, DataGroup>, Brush> Color { get; set; }

        /// <summary>
        /// The groups the point (x, y) is in, by name.
        /// </summary>
        public Dictionary<string, DataGroup> GetGroups(IVariable x, IVariable y)
        {
            return Groups.Where(g => g.Value.Contains(x, y)).ToDictionary(g => g.Key, g => g.Value);
        }
    }
}
