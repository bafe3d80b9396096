/*
 * Checks NumericAxis conversions between values and ratios in [0, 1] on plain, flipped, percentage
 * and logarithmic axes. It also checks a plain axis measured against its percent range and split
 * over two segments, and that the Drawing.Abstraction NumericAxis gives the same results.
 */
using Privotec.Interface.Axis;
using Xunit;

public class AxisTests
{
    [Fact]
    public void PriceMapsToRatioAndBackInPlainPercentLogAndFlippedModes()
    {
        var axis = new NumericAxis();
        Assert.True(axis.SetSingleRange(10, 20));
        // Setting the same range again returns false.
        Assert.False(axis.SetSingleRange(10, 20));
        // (12.5 − 10) / (20 − 10) = 0.25.
        Assert.Equal(0.25, axis.ConvertValueToRatio(12.5), 9);
        Assert.Equal(12.5, axis.ConvertRatioToPrice(0.25), 9);

        axis.NeedOverTurn = true;
        // Flipping mirrors the ratio: 1 − 0.25 = 0.75.
        Assert.Equal(0.75, axis.ConvertValueToRatio(12.5), 9);
        Assert.Equal(12.5, axis.ConvertRatioToPrice(0.75), 9);

        var percent = new NumericAxis { axisYType = YAxisValueType.Percentage, baseValueForPercent = 100 };
        percent.SetSingleRange(-0.2, 0.2);
        // With base 100, 110 is +0.1. In the range −0.2..0.2 that gives (0.1 + 0.2) / 0.4 = 0.75.
        Assert.Equal(0.75, percent.ConvertValueToRatio(110), 9);
        Assert.Equal(110, percent.ConvertRatioToPrice(0.75), 9);

        var log = new NumericAxis { axisYType = YAxisValueType.Logarithm };
        log.SetSingleRange(1, 3);
        // The range 1..3 is in log10 units, and log10(100) = 2 is its midpoint.
        Assert.Equal(0.5, log.ConvertValueToRatio(100), 9);
        Assert.Equal(100, log.ConvertRatioToPrice(0.5), 9);
    }

    [Fact]
    public void PlainAxisMeasuresPercentAgainstItsPercentRangeAndSplitsRatiosOverSegments()
    {
        var axis = new NumericAxis { baseValueForPercent = 100 };
        axis.SetSingleRange(90, 110);
        axis.SetSinglePercentRange(-0.1, 0.1);
        // With the percent flag set, 105 is +0.05 against base 100. In −0.1..0.1 that gives (0.05
        // + 0.1) / 0.2 = 0.75.
        Assert.Equal(0.75, axis.ConvertValueToRatio(105, double.NaN, true), 9);

        axis.ranges.Add(new AxisRange<double>(200, 230));
        // widths 20 and 30: ratio 0.6 lies 10 into the second segment
        Assert.Equal(210, axis.ConvertRatioToValue(0.6), 9);
        // The ends map to the first segment's start and the last segment's end.
        Assert.Equal(90, axis.ConvertRatioToValue(0));
        Assert.Equal(230, axis.ConvertRatioToValue(1));
    }

    [Fact]
    public void DrawingAbstractionAxisMapsTheSameWay()
    {
        var axis = new Drawing.Abstraction.Interface.NumericAxis { axisYType = Drawing.Abstraction.Interface.YAxisValueType.Percentage, baseValueForPercent = 100, NeedOverTurn = true };
        axis.SetSingleRange(-0.2, 0.2);
        // Percentage and flip combine: 110 would be 0.75 unflipped, so flipped it is 0.25.
        Assert.Equal(0.25, axis.ConvertValueToRatio(110), 9);
        Assert.Equal(110, axis.ConvertRatioToPrice(0.25), 9);
    }
}
