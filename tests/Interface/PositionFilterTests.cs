/*
 * Checks the position filters over fixed positions. The pass-through filter returns the input list
 * itself, the class filters keep only their classes, and the variety filter matches the selected
 * varieties regardless of case. When selectAll is set, the variety filter passes the list through
 * unchanged.
 */
using System.Collections.Generic;
using Flight.Base;
using Privotec.Interface;
using Xunit;

public class PositionFilterTests
{
    private static readonly PositionInfo Rb = new PositionInfo { Symbol = "rb2405", ProductClass = ProductClass.Futures };
    private static readonly PositionInfo RbCall = new PositionInfo { Symbol = "rb2405C3600", ProductClass = ProductClass.Options };
    /// <summary>
    /// Hc is a futures position of a different variety from Rb.
    /// </summary>
    private static readonly PositionInfo Hc = new PositionInfo { Symbol = "hc2405", ProductClass = ProductClass.Futures };
    private static readonly PositionInfo Swap = new PositionInfo { Symbol = "x", ProductClass = ProductClass.Swap };

    [Fact]
    public void DefaultFilterPassesEverythingAndTheClassFiltersKeepTheirClasses()
    {
        var all = new List<PositionInfo> { Rb, RbCall, Hc, Swap };

        // the trade view's default product-class filter
        Assert.Same(all, PassThroughFilter.Instance.Filter(all));
        Assert.Contains(ProductClass.Swap, PassThroughFilter.Instance.GetVisibleProductClasses());
        // Instance is a single shared object.
        Assert.Same(AllProductClassFilter.Instance, AllProductClassFilter.Instance);
        Assert.Contains(ProductClass.Options, AllProductClassFilter.Instance.GetVisibleProductClasses());

        Assert.Equal(new[] { Rb, Hc }, new SingleProductClassFilter(ProductClass.Futures).Filter(all));
        // The merged filter keeps futures and options but drops the swap position.
        Assert.Equal(new[] { Rb, RbCall, Hc }, new MergedPositionFilter().Filter(all));
        Assert.False(new MergedPositionFilter().IncludesProductClass(ProductClass.Swap));
    }

    [Fact]
    public void VarietyFilterKeepsTheSelectedVarietiesWhateverTheirCase()
    {
        // The variety is the symbol's first two characters, so both Rb and RbCall give "rb".
        var filter = new VarietyPositionFilter(p => p.Symbol.Substring(0, 2));
        var all = new List<PositionInfo> { Rb, RbCall, Hc };
        // "RB" selects "rb" despite the different case, and the blank entry matches no position.
        filter.UpdateVarietySelection(new[] { "RB", " " }, selectAll: false);

        Assert.Equal(new[] { Rb, RbCall }, filter.Filter(all));
        // The visible classes are those of the kept positions: Rb's futures and RbCall's options.
        Assert.Equal(new[] { ProductClass.Futures, ProductClass.Options }, filter.GetVisibleProductClasses(all));

        filter.UpdateVarietySelection(new[] { "rb" }, selectAll: true);
        // With selectAll, the same list instance comes back whatever the selection.
        Assert.Same(all, filter.Filter(all));
    }
}
