/*
 * Computes the zigzag vertices on each call and shares them between drawing and hit testing. Each
 * consecutive pair of vertices is a segment that is drawn with the line pen or hit-tested in turn.
 * Derived classes only choose WaveCount. The x positions are evenly spaced, and the last vertex is
 * exactly the second point.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Privotec.DrawLineTool.Graphics
{
    /// <summary>
    /// Base of the wave lines (3, 5 and 8 waves): a zigzag from the first point to the second in
    /// equal steps, each wave against the trend retracing 0.382 of a step.
    /// </summary>
    public abstract class GraphicsWaveLineBase : GraphicsCommon
    {
        protected GraphicsWaveLineBase(Point start, Point end) : base(start, end) { }

        /// <summary>How many waves the line has.</summary>
        protected abstract int WaveCount { get; }

        protected List<Point> GetWavePoints()
        {
            var points = new List<Point> { _firstPoint };
            var n = WaveCount;
            // Odd waves move with the trend and even waves retrace it; for 5 waves, 3 move with
            // the trend and 2 against it.
            var rising = (n + 1) / 2;
            var falling = n / 2;
            // The step is sized so that the full steps minus the 0.382-step retraces add up to the
            // vertical span. Example: 3 waves from y 0 to 100 give 2 rising and 1 falling, and
            // step = 100 / (2 - 0.382) ≈ 61.8, so y runs 61.8, 38.2, 100.
            var step = (_secondPoint.Y - _firstPoint.Y) / (rising - 0.382 * falling);
            var y = _firstPoint.Y;
            for (int i = 1; i <= n; i++)
            {
                y += i % 2 == 1 ? step : -0.382 * step;
                var x = _firstPoint.X + (_secondPoint.X - _firstPoint.X) * i / n;
                // The last vertex is the second point itself, so rounding in the step never moves
                // the end away from the drag point.
                points.Add(i == n ? _secondPoint : new Point(x, y));
            }

            return points;
        }

        public override void Draw(DrawingContext drawingContext)
        {
            // Visibility is judged from the two end points only, though middle vertices can
            // overshoot the second point's y. With 8 waves from 0 to 100, one vertex reaches about
            // 115.
            if (FixedGraphicsIsOutArea(_firstPoint, _secondPoint))
            {
                return;
            }

            Shareable = true;
            var points = GetWavePoints();
            for (int i = 1; i < points.Count; i++)
            {
                DrawTwoPointLine(drawingContext, _linePen, points[i - 1], points[i]);
            }

            DrawKeyPointIndexMark(drawingContext);
            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            // Vertices are rebuilt from the current end points on every hit test, so a moved line
            // needs no cached state.
            var points = GetWavePoints();
            for (int i = 1; i < points.Count; i++)
            {
                if (IsContainsPoint(point, points[i - 1], points[i]))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
