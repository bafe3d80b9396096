/*
 * Pen, start point and further vertices of a polygon to draw; the start point is (0, 0) unless
 * set.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Privotec.Interface
{
    public class PolygonParameter
    {
        public Pen pen;

        public Point StartPoint = new Point(0, 0);

        public List<Point> points = new List<Point>();
    }
}
