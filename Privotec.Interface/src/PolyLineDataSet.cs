using System.Collections.Generic;

namespace Privotec.Interface
{
    /// <summary>
    /// The points of a polyline series (a trend line, an indicator, the auction line), in time
    /// order.
    /// </summary>
    public class PolyLineDataSet
    {
        public List<PolyLinePoint> points = new List<PolyLinePoint>();
    }
}
