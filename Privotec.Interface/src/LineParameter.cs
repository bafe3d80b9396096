/*
 * A pen and the points of the line drawn with it.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace Privotec.Interface
{
    public class LineParameter
    {
        public Pen LinePen;

        public List<LinePoint> Lines = new List<LinePoint>();
    }
}
