/*
 * Carries the changed arbitrage contracts as one list, which starts null.
 */
using System.Collections.Generic;

namespace Flight.Base
{
    public class DiyArbitrageContractsChangedEventArg
    {
        public List<ArbitrageContract> Contracts { get; set; }
    }
}
