using System.Windows;
using Privotec.Interface;
using Xunit;

namespace UITests
{
    public class ChartLinePixelTests
    {
        [Fact]
        public void StraightChartLinesLandOnPixelsAndSlopedOnesAreKept()
        {
            // A one-pixel vertical line: whole y ends, x in the middle of its pixel.
            var vertical = ChartHelpers.FixStraightLinePoints(new Point(10.7, 3.2), new Point(10.7, 40.9), 1);
            Assert.Equal(new Point(10.5, 3), vertical[0]);
            Assert.Equal(new Point(10.5, 40), vertical[1]);

            // A one-pixel horizontal line: y in the middle of its pixel.
            var horizontal = ChartHelpers.FixStraightLinePoints(new Point(2.9, 7.6), new Point(30.1, 7.6), 1);
            Assert.Equal(new Point(2, 7.5), horizontal[0]);
            Assert.Equal(new Point(30, 7.5), horizontal[1]);

            // A two-pixel line straddles a pixel edge, so it stays on whole coordinates.
            var even = ChartHelpers.FixStraightLinePoints(new Point(10.7, 3.2), new Point(10.7, 40.9), 2);
            Assert.Equal(new Point(10, 3), even[0]);

            // A sloped line is not snapped.
            var sloped = ChartHelpers.FixStraightLinePoints(new Point(1.3, 2.4), new Point(5.6, 7.8), 1);
            Assert.Equal(new Point(1.3, 2.4), sloped[0]);
            Assert.Equal(new Point(5.6, 7.8), sloped[1]);

            Assert.Equal(-1.5, ChartHelpers.fix_delta_value(-2.7));
        }
    }
}
