using System.Windows;

namespace GalvoLin
{
    /// <summary>
    /// A located data point: its X and Y values and where they fall in the plot.
    /// </summary>
    public class Crood
    {
        public Crood(IVariable x, Value<double> y, Point point)
        {
            X = x;
            Y = y;
            Point = point;
        }

        public IVariable X { get; }

        public Value<double> Y { get; }

        public Point Point { get; }
    }
}
