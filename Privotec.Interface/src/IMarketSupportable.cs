/*
 * Holds a readable and settable list of supported markets.
 */
using System.Collections.Generic;
using Privotec.Core;

namespace Privotec.Interface
{
    public interface IMarketSupportable
    {
        List<Market> support_markets { get; set; }
    }
}
