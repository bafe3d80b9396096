using System.Collections.Generic;
using Privotec.Core;

namespace Privotec.CompositeControl.OptionControl
{
    /// <summary>
    /// Settings shared by the option views: the days-to-expiry threshold under which an option counts
    /// as near expiry, and the option markets it applies to (all of them at start).
    /// </summary>
    public static class OptionCommon
    {
        public static int TemporaryLeftDays { get; set; }

        public static List<Market> TemporaryOptionMarkets { get; set; } = new List<Market>
        {
            Markets.IndexOption, Markets.SHOption, Markets.ZZOption, Markets.ZZSOption,
            Markets.DLOption, Markets.DLSOption, Markets.GZOption,
        };
    }
}
