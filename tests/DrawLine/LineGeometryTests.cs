/*
 * Checks DrawlineUtil's static helpers against hand-worked numbers in a 100 by 100 plot area. It
 * covers stretching a line to the area's edges, intersecting two lines, testing a segment against
 * the area and snapping prices to a step.
 */
using System.Windows;
using Privotec.DrawLineTool.Util;
using Xunit;

namespace Tests.DrawLine
{
    /// <summary>
    /// J3: the geometry the drawing tools rest on (DrawlineUtil), in screen coordinates where Y
    /// grows downward.
    /// </summary>
    public class LineGeometryTests
    {
        private static readonly Rect PlotArea = new Rect(0, 0, 100, 100);

        [Fact]
        public void LinesAreStretchedToThePlotAreaEdgesAndCrossWhereTheyMeet()
        {
            // A falling line (down-right on screen) through (20,30) and (40,50) reaches the left
            // edge at (0,10) and the bottom edge at (90,100).
            var left = new Point(20, 30);
            var right = new Point(40, 50);
            // The same variables go in by value and come back by ref, so the stretched ends
            // overwrite the inputs.
            DrawlineUtil.GetSeglineByTwoPoints(PlotArea, left, right, ref left, ref right);
            Assert.Equal(new Point(0, 10), left);
            Assert.Equal(new Point(90, 100), right);

            // Given right to left, a rising line ends on the bottom and right edges.
            var a = new Point(60, 30);
            var b = new Point(40, 50);
            DrawlineUtil.GetSeglineByTwoPoints(PlotArea, a, b, ref a, ref b);
            // Here the line is y = 90 - x. Although a was given the right-hand point, it still
            // gets the end with the smaller x.
            Assert.Equal(new Point(0, 90), a);
            Assert.Equal(new Point(90, 0), b);

            // A horizontal line spans the whole width.
            var h1 = new Point(30, 40);
            var h2 = new Point(70, 40);
            DrawlineUtil.GetSeglineByTwoPoints(PlotArea, h1, h2, ref h1, ref h2);
            Assert.Equal(new Point(0, 40), h1);
            Assert.Equal(new Point(100, 40), h2);

            // y = x meets y = 2 - x where x = 2 - x, at (1,1).
            Assert.True(DrawlineUtil.TryGetTwoLineInteractionPoint(new Point(0, 0), new Point(1, 1), new Point(0, 2), new Point(2, 0), out var cross));
            Assert.Equal(new Point(1, 1), cross);
            Assert.True(DrawlineUtil.TryGetTwoLineInteractionPoint(new Point(5, 0), new Point(5, 10), new Point(0, 2), new Point(10, 2), out var onVertical));
            Assert.Equal(new Point(5, 2), onVertical);

            // Extended, this line y = 2x + 70 would meet the left edge at (0,70), so a false
            // result shows the check does not use the unbounded line.
            Assert.False(DrawlineUtil.IsLineCrossPlotArea(PlotArea, new Point(-30, 10), new Point(-5, 60)));
            Assert.True(DrawlineUtil.IsLineCrossPlotArea(PlotArea, new Point(120, 10), new Point(50, 60)));
        }

        [Fact]
        public void ParallelLinesHaveNoIntersection()
        {
            // Both first lines have slope 1/2; the second pair is the two verticals x=3 and x=6.
            Assert.False(DrawlineUtil.TryGetTwoLineInteractionPoint(new Point(0, 0), new Point(2, 1), new Point(0, 5), new Point(4, 7), out _));
            Assert.False(DrawlineUtil.TryGetTwoLineInteractionPoint(new Point(3, 0), new Point(3, 9), new Point(6, 0), new Point(6, 9), out _));
        }

        [Fact]
        public void VerticalLinesDrawnInOppositeDirectionsHaveNoIntersection()
        {
            Assert.False(DrawlineUtil.TryGetTwoLineInteractionPoint(new Point(3, 0), new Point(3, 9), new Point(6, 9), new Point(6, 0), out _));
        }

        [Fact]
        public void PricesSnapToThePriceStepUpForABuyAndDownForASell()
        {
            // 10.03 lies between the steps 10.00 and 10.05, so a buy rounds up and a sell rounds
            // down. A price already on its step stays as it is, and a zero step returns the price
            // unchanged.
            Assert.Equal(10.05m, DrawlineUtil.GetNearestPrice(10.03, 0.05, true));
            Assert.Equal(10.00m, DrawlineUtil.GetNearestPrice(10.03, 0.05, false));
            Assert.Equal(3712m, DrawlineUtil.GetNearestPrice(3712, 2, true));
            Assert.Equal(3711.2m, DrawlineUtil.GetNearestPrice(3711.2, 0, false));
        }
    }
}
