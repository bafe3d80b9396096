/*
 * Wraps the list of arbitrage contracts, which starts empty instead of null.
 */
using System.Collections.Generic;

namespace Flight.Base
{
    public class ArbitrageContractsModel
    {
        public List<ArbitrageContract> ContractList { get; set; } = new List<ArbitrageContract>();
    }
}
